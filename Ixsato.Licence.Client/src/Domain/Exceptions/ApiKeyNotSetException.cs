namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// Thrown when an operation needs an API key and none is set.
    /// </summary>
    public class ApiKeyNotSetException : Exception, IException
    {
        public ApiKeyNotSetException()
            : base("No API key is set.")
        {
        }
    }
}
