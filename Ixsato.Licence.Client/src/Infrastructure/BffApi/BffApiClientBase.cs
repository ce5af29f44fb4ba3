/*
 * Gives derived API clients a shared way to build JSON POST requests against a base URL and send
 * them through an injected or self-created HTTP client. It also turns non-success statuses into an
 * exception carrying the server's message and reads JSON bodies. The usual call order is
 * CreatePostRequest, SendAsync, ThrowIfUnexpectedStatusAsync, then ReadJsonAsync. The HTTP client
 * is disposed only when this class created it.
 */
using Ixsato.Licence.Client.Infrastructure.Api.Http;
using Ixsato.Licence.Client.Infrastructure.Api.Http.Responses;
using Ixsato.Licence.Client.Infrastructure.BffApi.LoginSessions;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Ixsato.Licence.Client.Infrastructure.BffApi
{
    public abstract class BffApiClientBase : IDisposable
    {
        private readonly IHttpClient _httpClient;
        private readonly bool _ownsClient;

        protected BffApiClientBase(BffApiOptions options, IHttpClient httpClient = null)
        {
            Options = options ?? throw new ArgumentNullException(nameof(options));
            _httpClient = httpClient ?? new RestHttpClient();
            // Ownership is decided once here. An injected client belongs to the caller, so Dispose
            // leaves it alone.
            _ownsClient = httpClient == null;
        }

        protected BffApiOptions Options { get; }

        /// <summary>
        /// Virtual so subclasses can send every request built through BuildUrl to another host.
        /// </summary>
        protected virtual string BaseUrl => Options.BaseUrl;

        protected HttpRequestMessage CreatePostRequest(string route, object body = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, BuildUrl(route));
            request.Content = new StringContent(
                body == null ? string.Empty : JsonConvert.SerializeObject(body),
                Encoding.UTF8,
                "application/json");

            // A non-blank string body replaces the serialized content, so it is sent as-is instead
            // of as a quoted JSON string literal. For example, {"a":1} goes out unchanged.
            if (!string.IsNullOrWhiteSpace(body as string))
                request.Content = new StringContent(body as string, Encoding.UTF8, "application/json");

            return request;
        }

        protected async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            return await _httpClient.SendAsync(request);
        }

        protected async Task<T> ReadJsonAsync<T>(HttpResponseMessage response)
        {
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<T>(content);
        }

        protected async Task ThrowIfUnexpectedStatusAsync(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
                return;

            var content = await response.Content.ReadAsStringAsync();
            var message = TryExtractMessage(content);
            throw new BffApiException(response.StatusCode, message);
        }

        protected static string BuildAuthorizationHeaderValue(string apiSessionId)
        {
            return LoginSessionsApiContract.BuildAuthorizationHeaderValue(apiSessionId);
        }

        private string BuildUrl(string route)
        {
            return BaseUrl.TrimEnd('/') + "/" + route.TrimStart('/');
        }

        private static string TryExtractMessage(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
                return null;

            try
            {
                // A body that doesn't parse as the error shape falls back to the raw text. Valid
                // JSON without a Message yields null.
                return JsonConvert.DeserializeObject<RestApiError>(content)?.Message;
            }
            catch
            {
                return content;
            }
        }

        public void Dispose()
        {
            if (_ownsClient)
                _httpClient.Dispose();
        }
    }
}
