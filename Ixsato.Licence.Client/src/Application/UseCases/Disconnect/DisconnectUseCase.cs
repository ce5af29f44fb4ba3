/*
 * Ends the current session. It clears local session state and tells token listeners, with an
 * origin that says whether the user asked for the logout. It then logs, and logs the old token out
 * on the auth service if there was one.
 */
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.UseCases.Disconnect;

public class DisconnectUseCase(LicenceSession session) : IUseCase<DisconnectRequest, DisconnectResponse>
{
    private readonly LicenceSession _session = session;

    public async Task<DisconnectResponse> ExecuteAsync(DisconnectRequest request)
    {
        // Token and state are read before Reset so that listeners and the logout call get the
        // values that were active, not the cleared ones.
        Token token = _session.Token;
        TokenState tokenState = _session.TokenState;
        _session.Reset();
        _session.ApiKey = null;

        ChangeOrigin changeOrigin = request.IsUserInitiated
            ? ChangeOrigin.UserInitiatedLogout
            : ChangeOrigin.InternalStateSync;

        await _session.TokenChangedAsync(token, tokenState, changeOrigin);

        // The token may be null when nothing was connected, and the log then shows empty values.
        _session.Logger.Info($"Disconnected {token?.UserMail} from {token?.Host}");
        if (changeOrigin == ChangeOrigin.UserInitiatedLogout)
        {
            _session.Logger.Info($"Disconnect by user");
        }

        // The session is closed here whatever the licence server answers; a refused logout comes
        // out as an exception.
        if (token != null)
        {
            await _session.AuthService.LogoutAsync(token);
        }

        return new DisconnectResponse(DisconnectionAnswer.CreateValid());
    }
}
