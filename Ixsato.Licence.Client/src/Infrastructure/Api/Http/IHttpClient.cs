/*
 * Disposable HTTP sender with a settable timeout and cancellable requests, so it can be replaced
 * in tests.
 */
namespace Ixsato.Licence.Client.Infrastructure.Api.Http;

public interface IHttpClient : IDisposable
{
    Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken = default);
    TimeSpan Timeout { get; set; }
}
