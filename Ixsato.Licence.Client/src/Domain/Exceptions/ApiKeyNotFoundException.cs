namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// Thrown when the API key file is missing or cannot be read.
    /// </summary>
    public class ApiKeyNotFoundException : Exception, IException
    {
        public ApiKeyNotFoundException()
            : base("The API key was not found.")
        {
        }
    }
}
