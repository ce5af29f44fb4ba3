using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.Ports;

/// <summary>
/// Service for login sessions polling flow.
/// </summary>
public interface ILoginSessionsApiService
{
    /// <summary>
    /// Starts the polling login flow; its polling token is then exchanged through
    /// ExchangePollingTokenAsync.
    /// </summary>
    Task<CreateLoginSessionResponse> CreateLoginSessionAsync();
    Task<ExchangePollingTokenResponse> ExchangePollingTokenAsync(string pollingToken);
}
