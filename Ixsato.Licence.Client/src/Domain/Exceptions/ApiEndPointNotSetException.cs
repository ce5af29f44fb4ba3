namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// Thrown when no licence server address is set.
    /// </summary>
    public class ApiEndPointNotSetException : Exception, IException
    {
        public ApiEndPointNotSetException()
            : base("The licence server address is not set.")
        {
        }
    }
}
