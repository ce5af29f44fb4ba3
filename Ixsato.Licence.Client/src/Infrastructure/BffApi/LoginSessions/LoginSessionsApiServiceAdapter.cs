/*
 * Implements the login-sessions port over HTTP: it creates a login session and later exchanges a
 * polling token for a session status and API session id. Both calls post JSON to paths under the
 * base URL. That URL comes from the migration config's LoginApiUrl when it is set, otherwise from
 * the options, which default to UAT. Non-success responses throw through the base class before any
 * body is parsed. The exchange payload's status string is then mapped onto LoginSessionStatus.
 */
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Infrastructure.Api.Http;
using Ixsato.Licence.Client.Infrastructure.BffApi;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Ixsato.Licence.Client.Infrastructure.Networking.Http
{
    public class LoginSessionsApiService : BffApiClientBase, ILoginSessionsApiService
    {
        private readonly IMigrationConfigProvider _migrationConfigProvider;
        /// <summary>
        /// The provider is non-null after construction, so Options.BaseUrl is used exactly when
        /// LoginApiUrl is null.
        /// </summary>
        protected override string BaseUrl => _migrationConfigProvider?.LoginApiUrl ?? Options.BaseUrl;

        /// <summary>
        /// With no options, the UAT endpoint is the fallback for a missing BffBaseUrl.
        /// </summary>
        public LoginSessionsApiService(
            IMigrationConfigProvider migrationConfigProvider,
            BffApiOptions options = null,
            IHttpClient httpClient = null)
            : base(options ?? BffApiOptions.CreateUat(), httpClient)
        {
            _migrationConfigProvider = migrationConfigProvider
                ?? throw new ArgumentNullException(nameof(migrationConfigProvider));
        }

        public async Task<CreateLoginSessionResponse> CreateLoginSessionAsync()
        {
            // Builds the URL directly rather than through CreatePostRequest, and the path carries
            // an "api/" prefix that the contract's route constants lack.
            var url = $"{BaseUrl.TrimEnd('/')}/api/auth/login-sessions";

            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(
                    "{}",
                    Encoding.UTF8,
                    "application/json")
            };

            var response = await SendAsync(request);
            await ThrowIfUnexpectedStatusAsync(response);

            var session = await ReadJsonAsync<CreateLoginSessionResponse>(response);

            // A successful response whose body deserializes to null, such as an empty body or the
            // literal null, is turned into a BffApiException with status 500.
            return session ?? throw new BffApiException(
                System.Net.HttpStatusCode.InternalServerError,
                "An error occurred while sending the request");
        }

        public async Task<ExchangePollingTokenResponse> ExchangePollingTokenAsync(string pollingToken)
        {
            var url = $"{BaseUrl.TrimEnd('/')}/api/auth/login-sessions/exchange";

            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent($"{{\"pollingToken\":\"{pollingToken}\"}}", System.Text.Encoding.UTF8, "application/json")
            };

            var response = await SendAsync(request);

            await ThrowIfUnexpectedStatusAsync(response);

            var payload = await ReadJsonAsync<ExchangePollingTokenPayload>(response);

            // A null payload yields a null result here rather than an exception, unlike
            // CreateLoginSessionAsync.
            return MapExchangeResponse(payload, response.IsSuccessStatusCode);
        }

        private static ExchangePollingTokenResponse MapExchangeResponse(ExchangePollingTokenPayload payload, bool success)
        {
            if (payload == null)
                return null;

            var status = LoginSessionStatus.Pending;

            // Names are matched case-insensitively against the enum, so "pending" gives Pending.
            // An unmatched "approved" maps to Authenticated, and any other unmatched value,
            // including null, maps to Pending.
            if (!Enum.TryParse(payload.Status, true, out status))
                status = payload.Status == "approved"
                    ? LoginSessionStatus.Authenticated
                    : LoginSessionStatus.Pending;

            return new ExchangePollingTokenResponse
            {
                Status = status,
                ApiSessionId = payload.ApiSessionId,
                Message = payload.Message
            };
        }

        /// <summary>
        /// Wire shape of the exchange response. Status stays a string so values outside the enum
        /// are mapped above instead of failing deserialization.
        /// </summary>
        private class ExchangePollingTokenPayload
        {
            public string Message { get; set; }
            public string Status { get; set; }
            public string ApiSessionId { get; set; }
        }
    }
}
