using Ixsato.Licence.Services.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Ixsato.Licence.ClientServices.REST.Common;

/// <summary>
/// Provides an abstract base client implementation for the Logija REST API.
/// Allows to make api request for the service with flexible routes and optional tokens.
/// </summary>
public abstract partial class ClientBase : IDisposable
{
    private IHttpClient _httpClient;
    private RestApiServiceOptions _options;
    private readonly string _routeBase;

    /// <summary>
    /// Host name address of the REST service.
    /// </summary>
    public string Hostname => _options.Hostname;

    /// <summary>
    /// Base of the route that is by default passed to each request. Composed of api/[ApiVersion]/[Route0]/[Route1]/...
    /// </summary>
    /// <remarks>Subclass should override this base to work with route via simple routing.</remarks>
    public string RouteBase => _routeBase;

    /// <summary>
    /// Initializes a new instance of the ClientBase class with the specified options, route base, and optional HTTP client.
    /// </summary>
    /// <param name="options">The configuration options for the REST API service. Specifies service endpoint and connection settings. Cannot be null.</param>
    /// <param name="routeBase">The base route to use for API requests. This value is combined with individual endpoint paths as needed.</param>
    /// <param name="httpClient">An optional custom HTTP client to use for requests. If null, a default HttpClient instance is created.</param>
    protected ClientBase(RestApiServiceOptions options, string routeBase, IHttpClient httpClient = null)
    {
        // A null route base falls back to "api/{version}"; an explicit value, even an empty
        // string, is used as given and skips the version lookup. GetType() is the concrete
        // subclass, so its attribute is the one read.
        _routeBase = routeBase ?? $"api/{ApiVersionAttribute.GetVersion(GetType())}";
        // Options are kept by reference and read for Hostname on every call, so they must not be
        // null.
        _options = options;
        // The timeout is read from options only when the client is created here; a passed-in
        // client keeps its own timeout, and later changes to ConnectionTimeout do not reach an
        // already built client.
        _httpClient = httpClient ?? new RestHttpClient
            {
                Timeout = TimeSpan.FromSeconds(_options.ConnectionTimeout)
            };
    }

    /// <summary>
    /// Bypass to create a GET request.
    /// 
    /// Computes the route following the api version and the route0, route1, etc.
    /// </summary>
    /// <typeparam name="T">The generic type of the response expected from GET operation.</typeparam>
    /// <param name="route">The route to complement the route base for this action.</param>
    /// <returns></returns>
    protected T ApiGet<T>(Dictionary<string, object> queryParameters = null, string route = null )
    {
        var restRequest = _initRestRequet();
        // The query string is appended to the route before the base is prefixed, so a null route
        // still yields "base/?..." style output from the query alone.
        restRequest.Route = _computeRoute(route + RestRequest.ToQueryString(queryParameters));

        var clientResponse = restRequest.ExecuteGET();
        // A null response from the request gives default(T), so callers cannot tell a missing
        // response from a deserialized default value.
        return clientResponse != null
            ? LogijaHelper.GetLogijaResponse<T>(clientResponse)
            : default(T);
    }

    /// <summary>
    /// Bypass to create a GET request with a token validating the request.
    /// 
    /// Computes the route following the api version and the route0, route1, etc.
    /// </summary>
    /// <typeparam name="T">The generic type of the response expected from GET operation.</typeparam>
    /// <param name="route">The route to complement to the route base for this action.</param>
    /// <returns></returns>
    protected T ApiGet<T>(Token token, Dictionary<string, object> queryParameters = null, string route = null )
    {
        var restRequest = _initRestRequet();
        restRequest.Route = _computeRoute(route + RestRequest.ToQueryString(queryParameters));
        // Token must not be null: its LICENCEINFOID is read directly, and only that value travels
        // with the request.
        restRequest.Token = token.LICENCEINFOID;

        var clientResponse = restRequest.ExecuteGET();
        return clientResponse != null
            ? LogijaHelper.GetLogijaResponse<T>(clientResponse)
            : default(T);
    }

    /// <summary>
    /// Bypass to create a POST request.
    /// 
    /// Computes the route following the api version and the route0, route1, etc.
    /// </summary>
    /// <typeparam name="T">The generic type of the response expected from the POST operation.</typeparam>
    /// <param name="body">The object to be serialized in json and sent as POST body.</param>
    /// <param name="route">The route to complement the route base for this action.</param>
    /// <returns></returns>
    protected T ApiPost<T>(object body, string route = null )
    {
        var restRequest = _initRestRequet();
        // This overload sends no query string; use the token overload when query parameters are
        // needed.
        restRequest.Route = _computeRoute(route);

        var clientResponse = restRequest.ExecutePOST(body);
        return clientResponse != null
            ? LogijaHelper.GetLogijaResponse<T>(clientResponse)
            : default(T);
    }

    /// <summary>
    /// Bypass to create a POST request with a token validating the request.
    /// 
    /// Computes the route following the api version and the route0, route1, etc.
    /// </summary>
    /// <typeparam name="T">The generic type of the response expected from the POST operation.</typeparam>
    /// <param name="body">The object to be serialized in json and sent as POST body.</param>
    /// <param name="route">The route to complement the route base for this action.</param>
    /// <returns></returns>
    protected T ApiPost<T>(Token token, object body, Dictionary<string, object> queryParameters = null, string route = null)
    {
        var restRequest = _initRestRequet();
        restRequest.Route = _computeRoute(route + RestRequest.ToQueryString(queryParameters));
        restRequest.Token = token.LICENCEINFOID;

        var clientResponse = restRequest.ExecutePOST(body);
        return clientResponse != null
            ? LogijaHelper.GetLogijaResponse<T>(clientResponse)
            : default(T);
    }

    /// <summary>
    /// Bypass to create a PUT request.
    /// 
    /// Computes the route following the api version and the route0, route1, etc.
    /// </summary>
    /// <typeparam name="T">The generic type of the response expected from the PUT operation.</typeparam>
    /// <param name="body">The object to be serializes in json and sent as body.</param>
    /// <param name="route">The route to complement the route base.</param>
    /// <returns></returns>
    protected T ApiPut<T>(object body, string route = null )
    {
        var restRequest = _initRestRequet();
        // Like the untokened POST, no query parameters can be attached here.
        restRequest.Route = _computeRoute(route);

        var clientResponse = restRequest.ExecutePUT(body);
        return clientResponse != null
            ? LogijaHelper.GetLogijaResponse<T>(clientResponse)
            : default(T);
    }

    /// <summary>
    /// Bypass to create a PUT request with a token validating the request.
    /// 
    /// Computes the route following the api version and the route0, route1, etc.
    /// </summary>
    /// <typeparam name="T">The generic type of the response expected from the PUT operation.</typeparam>
    /// <param name="body">The object to be serializes in json and sent as body.</param>
    /// <param name="route">The route to complement the route base.</param>
    /// <returns></returns>
    protected T ApiPut<T>(Token token, object body, Dictionary<string, object> queryParameters = null, string route = null)
    {
        var restRequest = _initRestRequet();
        restRequest.Route = _computeRoute(route + RestRequest.ToQueryString(queryParameters));
        restRequest.Token = token.LICENCEINFOID;

        var clientResponse = restRequest.ExecutePUT(body);
        return clientResponse != null
            ? LogijaHelper.GetLogijaResponse<T>(clientResponse)
            : default(T);
    }

    /// <summary>
    /// Bypass to create a DELETE request with a token validating the request.
    /// 
    /// Computes the route following the api version and the route0, route1, etc.
    /// </summary>
    /// <typeparam name="T">The generic type of the response expected from the DELETE operation.</typeparam>
    /// <param name="route">The route to complement the route base.</param>
    /// <returns></returns>
    protected T ApiDelete<T>(Token token, Dictionary<string, object> queryParameters = null, string route = null)
    {
        var restRequest = _initRestRequet();
        restRequest.Route = _computeRoute(route + RestRequest.ToQueryString(queryParameters));
        restRequest.Token = token.LICENCEINFOID;

        // DELETE exists only in the tokened form; there is no anonymous delete.
        var clientResponse = restRequest.ExecuteDELETE();
        return clientResponse != null
            ? LogijaHelper.GetLogijaResponse<T>(clientResponse)
            : default(T);
    }

    #region Async

    /// <summary>
    /// Bypass to create an asynchronous GET request.
    /// 
    /// Computes the route following the api version and the route0, route1, etc.
    /// </summary>
    /// <typeparam name="T">The generic type of the response expected from GET operation.</typeparam>
    /// <param name="route">The route to complement the route base for this action.</param>
    /// <returns></returns>
    protected async Task<T> ApiGetAsync<T>(Dictionary<string, object> queryParameters = null, string route = null )
    {
        var restRequest = _initRestRequet();
        restRequest.Route = _computeRoute(route + RestRequest.ToQueryString(queryParameters));

        // Awaited without ConfigureAwait, so the continuation resumes on the caller's context when
        // one is present.
        var clientResponse = await restRequest.ExecuteGETAsync();
        return clientResponse != null
            ? LogijaHelper.GetLogijaResponse<T>(clientResponse)
            : default(T);
    }

    /// <summary>
    /// Bypass to create an asynchronous GET request with a token validating the request.
    /// 
    /// Computes the route following the api version and the route0, route1, etc.
    /// </summary>
    /// <typeparam name="T">The generic type of the response expected from GET operation.</typeparam>
    /// <param name="route">The route to complement to the route base for this action.</param>
    /// <returns></returns>
    protected async Task<T> ApiGetAsync<T>(Token token, Dictionary<string, object> queryParameters = null, string route = null )
    {
        var restRequest = _initRestRequet();
        restRequest.Route = _computeRoute(route + RestRequest.ToQueryString(queryParameters));
        restRequest.Token = token.LICENCEINFOID;

        var clientResponse = await restRequest.ExecuteGETAsync();
        return clientResponse != null
            ? LogijaHelper.GetLogijaResponse<T>(clientResponse)
            : default(T);
    }

    /// <summary>
    /// Bypass to create an asynchronous POST request.
    /// 
    /// Computes the route following the api version and the route0, route1, etc.
    /// </summary>
    /// <typeparam name="T">The generic type of the response expected from the POST operation.</typeparam>
    /// <param name="body">The object to be serialized in json and sent as POST body.</param>
    /// <param name="route">The route to complement the route base for this action.</param>
    /// <returns></returns>
    protected async Task<T> ApiPostAsync<T>(object body = null, string route = null )
    {
        var restRequest = _initRestRequet();
        // Body defaults to null here, unlike the synchronous POST where it is required.
        restRequest.Route = _computeRoute(route);

        var clientResponse = await restRequest.ExecutePOSTAsync(body);
        return clientResponse != null
            ? LogijaHelper.GetLogijaResponse<T>(clientResponse)
            : default(T);
    }

    /// <summary>
    /// Bypass to create an asynchronous POST request with a token validating the request.
    /// 
    /// Computes the route following the api version and the route0, route1, etc.
    /// </summary>
    /// <typeparam name="T">The generic type of the response expected from the POST operation.</typeparam>
    /// <param name="body">The object to be serialized in json and sent as POST body.</param>
    /// <param name="route">The route to complement the route base for this action.</param>
    /// <returns></returns>
    protected async Task<T> ApiPostAsync<T>(Token token, object body = null, Dictionary<string, object> queryParameters = null, string route = null)
    {
        var restRequest = _initRestRequet();
        restRequest.Route = _computeRoute(route + RestRequest.ToQueryString(queryParameters));
        restRequest.Token = token.LICENCEINFOID;

        var clientResponse = await restRequest.ExecutePOSTAsync(body);
        return clientResponse != null
            ? LogijaHelper.GetLogijaResponse<T>(clientResponse)
            : default(T);
    }

    /// <summary>
    /// Bypass to create an asynchronous PUT request.
    /// 
    /// Computes the route following the api version and the route0, route1, etc.
    /// </summary>
    /// <typeparam name="T">The generic type of the response expected from the PUT operation.</typeparam>
    /// <param name="body">The object to be serializes in json and sent as body.</param>
    /// <param name="route">The route to complement the route base.</param>
    /// <returns></returns>
    protected async Task<T> ApiPutAsync<T>(object body, string route = null )
    {
        var restRequest = _initRestRequet();
        restRequest.Route = _computeRoute(route);

        var clientResponse = await restRequest.ExecutePUTAsync(body);
        return clientResponse != null
            ? LogijaHelper.GetLogijaResponse<T>(clientResponse)
            : default(T);
    }

    /// <summary>
    /// Bypass to create an asynchronous PUT request with a token validating the request.
    /// 
    /// Computes the route following the api version and the route0, route1, etc.
    /// </summary>
    /// <typeparam name="T">The generic type of the response expected from the PUT operation.</typeparam>
    /// <param name="body">The object to be serializes in json and sent as body.</param>
    /// <param name="route">The route to complement the route base.</param>
    /// <returns></returns>
    protected async Task<T> ApiPutAsync<T>(Token token, object body, Dictionary<string, object> queryParameters = null, string route = null)
    {
        var restRequest = _initRestRequet();
        restRequest.Route = _computeRoute(route + RestRequest.ToQueryString(queryParameters));
        restRequest.Token = token.LICENCEINFOID;

        var clientResponse = await restRequest.ExecutePUTAsync(body);
        return clientResponse != null
            ? LogijaHelper.GetLogijaResponse<T>(clientResponse)
            : default(T);
    }

    /// <summary>
    /// Bypass to create a DELETE request with a token validating the request.
    /// 
    /// Computes the route following the api version and the route0, route1, etc.
    /// </summary>
    /// <typeparam name="T">The generic type of the response expected from the DELETE operation.</typeparam>
    /// <param name="route">The route to complement the route base.</param>
    /// <returns></returns>
    protected async Task<T> ApiDeleteAsync<T>(Token token, Dictionary<string, object> queryParameters = null, string route = null)
    {
        var restRequest = _initRestRequet();
        restRequest.Route = _computeRoute(route + RestRequest.ToQueryString(queryParameters));
        restRequest.Token = token.LICENCEINFOID;

        var clientResponse = await restRequest.ExecuteDELETEAsync();
        return clientResponse != null
            ? LogijaHelper.GetLogijaResponse<T>(clientResponse)
            : default(T);
    }

    #endregion

    /// <summary>
    /// Release the underlying http client resources. As made visible by the base interface IDisposable.
    /// </summary>
    public void Dispose()
    {
        // The HTTP client is disposed even when it was supplied by the caller, so a shared client
        // must not be passed to more than one ClientBase that is disposed.
        _httpClient?.Dispose();
    }

    private string _computeRoute(string route)
    {
        // Trimming removes slashes at both ends only. Example: base "api/v2" and route null give
        // "api/v2/" which becomes "api/v2"; base "" and route "x" give "/x" which becomes "x".
        // Inner double slashes are kept.
        return $"{_routeBase}/{route}".Trim('/');
    }

    private RestRequest _initRestRequet()
    {
        // A new request object is built per call, all sharing the one HTTP client and options.
        return new RestRequest(_options, _httpClient);
    }
}
