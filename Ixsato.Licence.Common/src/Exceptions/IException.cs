namespace Ixsato.Licence.Common.Exceptions
{
    /// <summary>
    /// Réprésente l'interface des exceptions liés à la licence.
    /// </summary>
    public interface IException
    {
        /// <summary>
        /// Lets licence errors be handled through this interface while each keeps its own exception
        /// type.
        /// </summary>
        string Message { get; }
    }
}
