namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// Thrown when the token file holds no token.
    /// </summary>
    public class TokenNotFoundException : Exception, IException
    {
        public TokenNotFoundException()
            : base("The token was not found.")
        {
        }
    }
}
