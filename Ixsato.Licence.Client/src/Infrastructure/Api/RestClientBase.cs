/*
 * Gives derived API clients typed GET, POST, PUT and DELETE helpers built on RestRequest. Each
 * helper targets Hostname plus a route under RouteBase, sets the configured timeout and, when a
 * token is given, adds its access token as a Token header, then returns the request's ExecuteAsync
 * result. ExecuteAsync instead targets a full URL and sends name/value parameters as the JSON
 * body. Every request shares the one IHttpClient held by this instance.
 */
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Infrastructure.Api.Http;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace Ixsato.Licence.Client.Infrastructure.Api
{
  public abstract class RestClientBase : IDisposable
  {
    public string RouteBase { get; }
    private readonly RestApiServiceOptions _options;
    private readonly IHttpClient           _httpClient;

    protected RestClientBase(RestApiServiceOptions options, string routeBase, string apiVersion, IHttpClient httpClient = null)
    {
      _options   = options;
      // Handed to every RestRequest, so no request counts as its owner and none of them disposes
      // it.
      _httpClient = httpClient ?? new RestHttpClient();

      // Ensure routeBase starts with /
      if (!routeBase.StartsWith("/"))
        routeBase = "/" + routeBase;

      // A routeBase of "api/users" is stored as "/api/users"; one that already starts with a slash
      // is kept as given.
      RouteBase = routeBase;
    }

    /// <summary>
    /// Sends query parameters and an optional token only; a GET carries no body.
    /// </summary>
    protected async Task<T> ApiGetAsync<T>(Token token = null, Dictionary<string, object> queryParameters = null, string route = null)
    {
      RestRequest request = CreateRequest()
        .SetVerb(HttpVerbs.GET)
        .SetRoute(ComputeRoute(route))
        .SetQueryParameters(queryParameters);

      //add token to header
      if (token != null)
        request.AddHeader("Token", token.AccessToken);

      return await request.ExecuteAsync<T>();
    }

    /// <summary>
    /// Posts the body with no token header and no query string.
    /// </summary>
    protected async Task<T> ApiPostAsync<T>(object body = null, string route = null)
    {
      RestRequest request = CreateRequest()
        .SetVerb(HttpVerbs.POST)
        .SetRoute(ComputeRoute(route))
        .SetBody(body);

      return await request.ExecuteAsync<T>();
    }

    protected async Task<T> ApiPostAsync<T>(Token token, object body = null, Dictionary<string, object> queryParameters = null, string route = null)
    {
      RestRequest request = CreateRequest()
        .SetVerb(HttpVerbs.POST)
        .SetRoute(ComputeRoute(route))
        .SetQueryParameters(queryParameters)
        .SetBody(body);

      //add token to header
      if (token != null)
        request.AddHeader("Token", token.AccessToken);

      return await request.ExecuteAsync<T>();
    }

    protected async Task<T> ApiPutAsync<T>(Token token, object body, Dictionary<string, object> queryParameters = null, string route = null)
    {
      RestRequest request = CreateRequest()
        .SetVerb(HttpVerbs.PUT)
        .SetRoute(ComputeRoute(route))
        .SetQueryParameters(queryParameters)
        .SetBody(body);

      //add token to header
      if (token != null)
        request.AddHeader("Token", token.AccessToken);

      return await request.ExecuteAsync<T>();
    }

    /// <summary>
    /// A DELETE carries no body; only the token and query parameters are sent.
    /// </summary>
    protected async Task<T> ApiDeleteAsync<T>(Token token, Dictionary<string, object> queryParameters = null, string route = null)
    {
      RestRequest request = CreateRequest()
        .SetVerb(HttpVerbs.DELETE)
        .SetRoute(ComputeRoute(route))
        .SetQueryParameters(queryParameters);

      //add token to header
      if (token != null)
        request.AddHeader("Token", token.AccessToken);

      return await request.ExecuteAsync<T>();
    }

    /// <summary>
    /// The library, authentication and licence APIs are all served under the configured hostname.
    /// </summary>
    protected string GetLibraryApiEndpoint() => _options.Hostname.TrimEnd('/');

    protected string GetAuthenticationApiEndpoint() => _options.Hostname.TrimEnd('/');

    protected string GetLicenceApiEndpoint() => _options.Hostname.TrimEnd('/');

    /// <summary>
    /// Sends one request to the full url; the parameters, when given, go in the JSON body as
    /// name/value pairs.
    /// </summary>
    protected async Task<T> ExecuteAsync<T>(HttpVerbs verb, string url, NameValueCollection? parameters = null)
    {
      // The url is used whole as the hostname, with no route added. A key added twice to the
      // NameValueCollection is sent once with its values joined by commas, so a=1 and a=2 give
      // "a": "1,2".
      RestRequest request = new RestRequest(url, _httpClient) { Timeout = _options?.ConnectionTimeout ?? 10000 }
        .SetVerb(verb)
        .SetBody(parameters?.AllKeys.ToDictionary(key => key!, key => parameters[key]));

      return await request.ExecuteAsync<T>();
    }

    /// <summary>
    /// Like ExecuteAsync&lt;T&gt;, for calls whose answer is not read: an error status still throws.
    /// </summary>
    protected async Task ExecuteAsync(HttpVerbs verb, string url, NameValueCollection? parameters = null)
    {
      await ExecuteAsync<string>(verb, url, parameters);
    }

    /// <summary>
    /// With RouteBase /api/users, a null or empty route gives /api/users and "5" gives
    /// /api/users/5.
    /// </summary>
    private string ComputeRoute(string route)
    {
      return string.IsNullOrEmpty(route) ? RouteBase : $"{RouteBase}/{route}";
    }

    private RestRequest CreateRequest()
    {
      // Null options give a null hostname, which the RestRequest constructor rejects with
      // ArgumentNullException.
      return new RestRequest(_options?.Hostname, _httpClient) { Timeout = _options?.ConnectionTimeout ?? 10000 };
    }
    public void Dispose()
    {

    }
  }
}
