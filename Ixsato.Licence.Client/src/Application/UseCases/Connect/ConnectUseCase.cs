/*
 * Signs the session in with either an API key or a login and password, sending the hardware id
 * from the session's validator along with the credentials. ExecuteAsync clears the stored API key,
 * then picks a path. Each path logs in through the auth service, works out the token state, stores
 * the token as temporary, notifies token listeners with the origin, logs, and returns a valid
 * answer.
 */
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Answers;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.UseCases.Connect;

public class ConnectUseCase(LicenceSession session) : IUseCase<ConnectRequest, ConnectResponse>
{
    private readonly LicenceSession _session = session;

    public async Task<ConnectResponse> ExecuteAsync(ConnectRequest request)
    {
        // Cleared first so that a failed login, or a login with credentials, leaves no key from an
        // earlier connection in the session.
        _session.ApiKey = null;
        // A request flagged for an API key but holding a null key goes down the login/password
        // path instead.
        return request.IsApiKey && request.ApiKey != null
            ? await ConnectWithApiKeyAsync(request.ApiKey)
            : await ConnectWithCredentialsAsync(request.Login, request.Password);
    }

    private async Task<ConnectResponse> ConnectWithApiKeyAsync(string apiKey)
    {
        ChangeOrigin changeOrigin = ChangeOrigin.ApiAuthentication;
        Token token = await _session.AuthService.LoginAsync(Authenticate.CreateForApiKey(string.Empty, apiKey, _session.Validator.GetHardwareId()));
        TokenState tokenState = _session.GetTokenState(token, changeOrigin);

        // The key is stored only after LoginAsync has returned a token; if LoginAsync throws, the
        // session key stays null.
        _session.ApiKey = apiKey;
        _session.SetTemporaryToken(token, tokenState);
        await _session.TokenChangedAsync(token, tokenState, ChangeOrigin.ApiAuthentication);

        _session.Logger.Info($"Success: API key ({token.Host}) as {token.UserMail}");

        return new ConnectResponse(ConnectionAnswer.CreateValid());
    }

    private async Task<ConnectResponse> ConnectWithCredentialsAsync(string login, string password)
    {
        ChangeOrigin changeOrigin = ChangeOrigin.Credentials;
        Token token = await _session.AuthService.LoginAsync(Authenticate.CreateForApplication(login, password, _session.Validator.GetHardwareId()));
        TokenState tokenState = _session.GetTokenState(token, changeOrigin);

        _session.SetTemporaryToken(token, tokenState);
        await _session.TokenChangedAsync(token, tokenState, ChangeOrigin.Credentials);

        _session.Logger.Info($"Success: {login} (login/pass on {token.Host})");

        return new ConnectResponse(ConnectionAnswer.CreateValid());
    }
}
