using System.Diagnostics;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Answers;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.UseCases.ConnectWithBrowser;

/// <summary>
/// Signs in through the browser, then at the licence server with what that sign-in gave. With an
/// Auth0 address in the migration settings the browser signs in at Auth0; otherwise a login session
/// is opened in the browser and polled until it is authenticated.
/// </summary>
public class ConnectWithBrowserUseCase(LicenceSession session) : IUseCase<ConnectWithBrowserRequest, ConnectWithBrowserResponse>
{
    private readonly LicenceSession _session = session;

    public async Task<ConnectWithBrowserResponse> ExecuteAsync(ConnectWithBrowserRequest request)
    {
        var migrationConfig = _session.MigrationConfigProvider?.IsConfigPresent == true ? _session.MigrationConfigProvider.GetConfig() : null;
        string browserSignIn = string.IsNullOrEmpty(migrationConfig?.Auth0BaseUrl)
            ? await SignInWithLoginSessionAsync()
            : await SignInWithAuth0Async(migrationConfig, request.Email);

        ChangeOrigin changeOrigin = ChangeOrigin.User;
        Token token = await _session.AuthService.LoginAsync(new Authenticate
        {
            ConnectionType = ConnectionType.Web,
            Login = request.Email ?? string.Empty,
            ApiKey = browserSignIn,
            HardwareId = _session.Validator.GetHardwareId()
        });
        TokenState tokenState = _session.GetTokenState(token, changeOrigin);

        _session.SetTemporaryToken(token, tokenState);
        await _session.TokenChangedAsync(token, tokenState, changeOrigin);

        _session.Logger.Info($"Success: browser sign-in ({token.Host}) as {token.UserMail}");

        return new ConnectWithBrowserResponse(ConnectionAnswer.CreateValid());
    }

    /// <summary>
    /// Opens a login session in the browser and polls it until it is authenticated; the API
    /// session id it gives is kept in the session.
    /// </summary>
    private async Task<string> SignInWithLoginSessionAsync()
    {
        var loginSessions = _session.LoginSessionsApiService ?? throw new InvalidOperationException("No login session service is set.");
        var loginSession = await loginSessions.CreateLoginSessionAsync();
        OpenInBrowser(loginSession.AuthorizeUrl);

        while (DateTime.UtcNow < loginSession.ExpiresAt.ToUniversalTime())
        {
            var exchange = await loginSessions.ExchangePollingTokenAsync(loginSession.PollingToken);
            if (exchange?.Status == LoginSessionStatus.Authenticated)
            {
                return _session.ApiSessionId = exchange.ApiSessionId!;
            }

            if (exchange?.Status is LoginSessionStatus.Consumed or LoginSessionStatus.Expired)
            {
                break;
            }

            await Task.Delay(TimeSpan.FromSeconds(Math.Max(1, loginSession.PollIntervalSeconds)));
        }

        throw new Auth0TimeoutException();
    }

    /// <summary>
    /// Signs in at Auth0 in the browser. Its access token and the e-mail are kept in the session,
    /// its refresh token in the credential storage.
    /// </summary>
    private async Task<string> SignInWithAuth0Async(MigrationConfig migrationConfig, string? email)
    {
        var auth0Service = _session.Auth0Service ?? throw new InvalidOperationException("No Auth0 service is set.");
        var result = await auth0Service.AuthenticateWithBrowserAsync(migrationConfig.Auth0BaseUrl, migrationConfig.RedirectUrl, email!, _session.LicensedItem);
        if (!result.IsSuccess)
        {
            throw new IxsatoException(result.ErrorMessage, null, "ConnectWithBrowserUseCase (Auth0)");
        }

        _session.Auth0AccessToken = result.AccessToken;
        _session.Auth0Email = email!;
        _session.CredentialStorage?.Store($"Auth0RefreshToken.{_session.AppId}", result.RefreshToken);
        return result.AccessToken;
    }

    /// <summary>
    /// Opening a URL in the shell is Windows-only; elsewhere the logged address is opened by hand.
    /// </summary>
    private void OpenInBrowser(string url)
    {
        _session.Logger.Info($"Sign in at {url}");
        if (OperatingSystem.IsWindows())
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
