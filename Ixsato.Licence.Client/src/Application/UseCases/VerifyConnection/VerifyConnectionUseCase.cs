/*
 * Pings the licence server and records the result in the session. After a successful ping it
 * verifies the server protocol version, but only while the protocol is not yet marked verified.
 */
using System;
using Ixsato.Licence.Client.Application.Constants;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Protocols;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Domain.Protocol;

namespace Ixsato.Licence.Client.Application.UseCases.VerifyConnection;

public class VerifyConnectionUseCase(LicenceSession session) : IUseCase<VerifyConnectionRequest, VerifyConnectionResponse>
{
    private readonly LicenceSession _session = session;

    public async Task<VerifyConnectionResponse> ExecuteAsync(VerifyConnectionRequest request)
    {
        var protocol = _session.ServerProtocol;

        // Reset first so that IsOffline reflects only this ping.
        _session.IsOffline = false;

        var connectionSuccess = await _session.PingServerAsync();

        if (!connectionSuccess)
        {
            // A failed ping marks the session offline. A break is recorded only if the token was
            // online, which starts ValidateLicenceUseCase's 14-day grace and keeps it from trying
            // an update while offline.
            _session.IsOffline = true;

            TokenState tokenState =  _session.GetTokenState(out Token token);
            if (tokenState == TokenState.Online)
            {
                _session.HasRecentlyLostConnection = true;
                _session.LastConnectionBreakDateTime = DateTime.Now;
            }

            return new VerifyConnectionResponse()
            {
                Message = LicenseMessages.LicenceServerFailure
            };
        }

        // Any successful ping clears the recent-loss flag.
        _session.HasRecentlyLostConnection = false;

        if (!protocol.IsServerProtocolVerified)
        {
            var answerSPV = await protocol.AskServerProtocolVersionAsync();

            // An explicitly failed version check reports a newer version. Otherwise the protocol
            // is marked verified, so later calls skip this request.
            if (answerSPV.ProtocolVersionVerificationSuccess == false)
            {
                // new version available
                return new VerifyConnectionResponse()
                {
                    VersionCheckResult = VersionCompareResult.NEW_VERSION_AVAILABLE,
                    Message = LicenseMessages.IncompatibleServerProtocolVersion
                };
            }
            else
            {
                protocol.IsFirstSuccessfulVerification = false;
                protocol.IsServerProtocolVerified = true;
                protocol.UpdateVerificationStatus();
            }
        }

        return new VerifyConnectionResponse()
        {
            Success = true
        };
    }

}
