/*
 * Adapts one HttpClient to IHttpClient: sends and the timeout pass straight through to it, and
 * disposing the adapter disposes that client.
 */
using Ixsato.Licence.Client.Domain.Models;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Ixsato.Licence.Client.Infrastructure.Api.Http
{
  public class RestHttpClient : IHttpClient
  {
    private readonly HttpClient _client;

    public RestHttpClient()
    {
      // Each adapter creates its own HttpClient and owns it until Dispose.
      _client = new HttpClient();
    }

    #region Properties

    /// <summary>
    /// HttpClient throws if its Timeout is changed after it has sent a request, so set this before
    /// the first send.
    /// </summary>
    public TimeSpan Timeout { get => _client.Timeout; set => _client.Timeout = value; }

    #endregion Properties

    #region Public Methods

    public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken = default)
    {
      return _client.SendAsync(request, cancellationToken);
    }

    #endregion Public Methods

    #region IDisposable Logic

    /// <summary>
    /// Disposes the inner HttpClient, closing its connections.
    /// </summary>
    public void Dispose()
    {
      _client.Dispose();
      GC.SuppressFinalize(this);
    }

    #endregion IDisposable Logic
  }
}
