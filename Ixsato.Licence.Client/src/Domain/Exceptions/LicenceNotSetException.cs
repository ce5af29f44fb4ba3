namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// Thrown when an operation needs a licence and none is set.
    /// </summary>
    public class LicenceNotSetException : Exception, IException
    {
        public LicenceNotSetException()
            : base("No licence is set.")
        {
        }
    }
}
