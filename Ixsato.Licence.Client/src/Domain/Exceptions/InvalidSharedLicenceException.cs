namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// Thrown when the borrowed shared licence is not valid.
    /// </summary>
    public class InvalidSharedLicenceException : Exception, IException
    {
        public InvalidSharedLicenceException()
            : base("The shared licence is not valid.")
        {
        }
    }
}
