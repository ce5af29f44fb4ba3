using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.Ports;

/// <summary>
/// Service for login and logout to the licence API.
/// </summary>
public interface IAuthenticationService
{
    /// <summary>
    /// Login returns the token that the licence, order and user services take as their first
    /// argument.
    /// </summary>
    Task<Token> LoginAsync(Authenticate authenticate);
    Task LogoutAsync(Token token);
    Task<bool> ValidateTokenAsync(Token token);
}
