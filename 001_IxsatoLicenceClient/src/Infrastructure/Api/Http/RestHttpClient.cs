using Ixsato.Licence.Client.Domain.Models;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Ixsato.Licence.Client.Infrastructure.Api.Http
{
  /// <summary>
  /// Thin wrapper over one HttpClient so that requests can be sent through an injectable interface.
  /// </summary>
  public class RestHttpClient : IHttpClient
  {
    private readonly HttpClient _client;

    public RestHttpClient()
    {
      _client = new HttpClient();
    }

    #region Properties

    public TimeSpan Timeout { get => _client.Timeout; set => _client.Timeout = value; }

    #endregion Properties

    #region Public Methods

    public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
    {
      return _client.SendAsync(request);
    }

    #endregion Public Methods

    #region IDisposable Logic

    /// <summary>
    /// The inner HttpClient is not disposed here, so its connections stay open until it is
    /// collected.
    /// </summary>
    public void Dispose()
    {
      GC.SuppressFinalize(this);
    }

    #endregion IDisposable Logic
  }
}
