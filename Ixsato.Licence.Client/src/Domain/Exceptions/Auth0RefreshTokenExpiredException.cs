namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// Thrown when a new Access Token is requested but no Refresh Token is available
    /// </summary>
    public class Auth0RefreshTokenExpiredException : Exception
    {
    }
}
