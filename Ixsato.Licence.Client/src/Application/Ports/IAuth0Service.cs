using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.Ports;

/// <summary>
/// Service for Auth0 authentication using browser flow.
/// </summary>
public interface IAuth0Service
{
    /// <summary>
    /// Initiates the Auth0 login flow using browser and localhost callback.
    /// </summary>
    /// <param name="auth0BaseUrl">Auth0 authentication URL.</param>
    /// <param name="redirectUrl">Localhost callback URL.</param>
    /// <param name="loginHint">Pre-filled email for login.</param>
    /// <param name="licensedItem">Licensed item identifier (for response validation).</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Auth0 token result containing access and refresh tokens.</returns>
    Task<Auth0TokenResult> AuthenticateWithBrowserAsync(string auth0BaseUrl, string redirectUrl, string loginHint, string licensedItem, CancellationToken cancellationToken = default);

    /// <summary>
    /// Refreshes the access token using the refresh token.
    /// </summary>
    /// <param name="auth0BaseUrl">Auth0 authentication URL.</param>
    /// <param name="refreshToken">Refresh token from previous authentication.</param>
    /// <param name="licensedItem">Licensed item identifier (for response validation).</param>
    /// <returns>New Auth0 token result.</returns>
    Task<Auth0TokenResult> RefreshAccessTokenAsync(string auth0BaseUrl, string refreshToken, string licensedItem);
}
