using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Ixsato.Licence.ClientServices.REST.Common;

/// <summary>
/// The HTTP client the requests are sent through, so that another one can be handed in.
/// </summary>
public interface IHttpClient : IDisposable
{
    HttpRequestHeaders DefaultRequestHeaders { get; }

    TimeSpan Timeout { get; set; }

    Task<HttpResponseMessage> GetAsync(string requestUri);

    Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content);

    Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content);

    Task<HttpResponseMessage> DeleteAsync(string requestUri);

    Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
}
