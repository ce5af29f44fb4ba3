namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// Thrown when an operation needs a token and none is set.
    /// </summary>
    public class TokenNotSetException : Exception, IException
    {
        public TokenNotSetException()
            : base("No token is set.")
        {
        }
    }
}
