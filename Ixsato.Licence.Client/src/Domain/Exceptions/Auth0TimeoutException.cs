namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// Thrown when a login has to be made within a certain time. It is expired otherwise.
    /// </summary>
    public class Auth0TimeoutException : Exception
    {
    }
}
