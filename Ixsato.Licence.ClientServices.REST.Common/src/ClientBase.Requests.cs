using Ixsato.Licence.Services.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Ixsato.Licence.ClientServices.REST.Common;

/// <summary>
/// The forms the clients call. Each builds a <see cref="RestRequest"/> on the shared client and
/// options and sends it through <see cref="RestRequest.SendAsync{T}"/>, the one request path; a
/// refused call throws the exception that path maps the reply to.
/// </summary>
public abstract partial class ClientBase
{
    #region Request path

    /// <summary>
    /// Sends a request to the route (from the host root) with the token in its header.
    /// </summary>
    protected Task<T> SendAsync<T>(HttpVerbs verb, string route, string token, object body = null)
    {
        return SendAsync<T>(_createRequest(verb, route, token, body).CreateRequestMessage());
    }

    /// <summary>
    /// Sends a built request message and reads its answer as T; an empty answer gives default(T).
    /// </summary>
    protected async Task<T> SendAsync<T>(HttpRequestMessage request)
    {
        using (request)
        {
            var response = await _initRestRequet().SendAsync<object>(request).ConfigureAwait(false);
            return response != null
                ? LogijaHelper.GetLogijaResponse<T>(response)
                : default(T);
        }
    }

    protected Task SendAsync(HttpRequestMessage request)
    {
        return SendAsync<object>(request);
    }

    protected T Send<T>(HttpRequestMessage request)
    {
        return SendAsync<T>(request).GetAwaiter().GetResult();
    }

    protected void Send(HttpRequestMessage request)
    {
        SendAsync(request).GetAwaiter().GetResult();
    }

    /// <summary>
    /// A request message to the route under the route base, with the token and the JSON body.
    /// </summary>
    protected HttpRequestMessage GetRequestMessage(HttpMethod method, string route, Token token, object body = null)
    {
        return _createRequest(Enum.Parse<HttpVerbs>(method.Method, ignoreCase: true), _computeRoute(route), token?.LICENCEINFOID, body)
            .CreateRequestMessage();
    }

    private RestRequest _createRequest(HttpVerbs verb, string route, string token, object body)
    {
        var restRequest = _initRestRequet();
        restRequest.Route = route;
        restRequest.Token = token;
        restRequest.SetVerb(verb);
        return body != null ? restRequest.SetBody(body) : restRequest;
    }

    #endregion

    #region Actions

    /// <summary>
    /// Calls the action under the route base. The action is named after the client's member that
    /// calls it, and the answer is read as that member's return type (a Token for Login).
    /// </summary>
    protected object Request(string action, Method method, object body, Token token)
    {
        var type = GetType().GetMethod(action)?.ReturnType;
        var response = RequestAsync<object>(action, method, body, token).GetAwaiter().GetResult();
        return type == null || type == typeof(void)
            ? response
            : LogijaHelper.GetLogijaResponse(response, type);
    }

    protected Task<T> RequestAsync<T>(string action, Method method, object body, Token token)
    {
        return SendAsync<T>((HttpVerbs)method, _computeRoute(action), token?.LICENCEINFOID, body);
    }

    protected Task RequestAsync(string action, Method method, object body, Token token)
    {
        return RequestAsync<object>(action, method, body, token);
    }

    #endregion

    #region Prepared requests

    /// <summary>
    /// The client's name without its "Client" ending, as its routes name it ("Organizations").
    /// </summary>
    protected string Name => GetType().Name.EndsWith("Client") ? GetType().Name[..^"Client".Length] : GetType().Name;

    /// <summary>
    /// Runs the prepared requests.
    /// </summary>
    protected RestClient Client { get; } = new RestClient();

    /// <summary>
    /// A request to the route (from the host root) with the token in its header.
    /// </summary>
    protected RestRequest CreateRequest(Method method, string route, Token token)
    {
        return _createRequest((HttpVerbs)method, route, token?.LICENCEINFOID, null);
    }

    protected RestRequest CreateRequestWithBody(Method method, string route, Token token, object body)
    {
        return _createRequest((HttpVerbs)method, route, token?.LICENCEINFOID, body);
    }

    protected void Execute(RestRequest request)
    {
        Client.Execute<object>(request);
    }

    protected Task ExecuteAsync(RestRequest request)
    {
        return Client.ExecuteAsync<object>(request);
    }

    #endregion

    #region Service URLs

    /// <summary>
    /// The URL of the client's service under the host name: its route base.
    /// </summary>
    protected string ClientServiceUrl => RouteBase;

    /// <summary>
    /// The query string of the parameters, with the token under "token".
    /// </summary>
    protected string ToQueryString(Token token, Dictionary<string, object> queryParameters = null)
    {
        var parameters = new Dictionary<string, object> { { "token", token?.LICENCEINFOID } };
        foreach (var parameter in queryParameters ?? new Dictionary<string, object>())
            parameters[parameter.Key] = parameter.Value;

        return RestRequest.ToQueryString(parameters);
    }

    /// <summary>
    /// Calls the service URL with the query, the verb ("GET", "POST", "PUT", "DELETE") and the body.
    /// </summary>
    protected T CallServiceAndMapResult<T>(string url, string query = null, string verb = "GET", object body = null)
    {
        return SendAsync<T>(Enum.Parse<HttpVerbs>(verb, ignoreCase: true), url + query, null, body).GetAwaiter().GetResult();
    }

    protected void CallService(string url, string query, string verb, object body = null)
    {
        CallServiceAndMapResult<object>(url, query, verb, body);
    }

    /// <summary>
    /// A client of type T on the same options and HTTP client.
    /// </summary>
    protected T GetClient<T>() where T : ClientBase
    {
        return (T)Activator.CreateInstance(typeof(T), _options, _httpClient);
    }

    #endregion

    #region Routes with the caller's arguments

    // The route is the calling member's name without "Async" unless given. The arguments are named
    // after the caller's parameters: a Token goes in the header, a record (such as a
    // LicenceFileInfo) as the body, and every other value in the query.

    protected TResult Get<TResult, T1, T2>(T1 arg1, T2 arg2, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => GetAsync<TResult, T1, T2>(arg1, arg2, route, caller).GetAwaiter().GetResult();

    protected Task<TResult> GetAsync<TResult, T1, T2>(T1 arg1, T2 arg2, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => _callAsync<TResult>(HttpVerbs.Get, route, caller, arg1, arg2);

    protected TResult Get<TResult, T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => GetAsync<TResult, T1, T2, T3>(arg1, arg2, arg3, route, caller).GetAwaiter().GetResult();

    protected Task<TResult> GetAsync<TResult, T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => _callAsync<TResult>(HttpVerbs.Get, route, caller, arg1, arg2, arg3);

    protected TResult Get<TResult, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8, T9 arg9, T10 arg10, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => GetAsync<TResult, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, route, caller).GetAwaiter().GetResult();

    protected Task<TResult> GetAsync<TResult, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8, T9 arg9, T10 arg10, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => _callAsync<TResult>(HttpVerbs.Get, route, caller, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10);

    protected TResult Post<TResult, T1, T2>(T1 arg1, T2 arg2, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => PostAsync<TResult, T1, T2>(arg1, arg2, route, caller).GetAwaiter().GetResult();

    protected Task<TResult> PostAsync<TResult, T1, T2>(T1 arg1, T2 arg2, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => _callAsync<TResult>(HttpVerbs.Post, route, caller, arg1, arg2);

    protected TResult Post<TResult, T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => PostAsync<TResult, T1, T2, T3>(arg1, arg2, arg3, route, caller).GetAwaiter().GetResult();

    protected Task<TResult> PostAsync<TResult, T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => _callAsync<TResult>(HttpVerbs.Post, route, caller, arg1, arg2, arg3);

    protected TResult Post<TResult, T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => PostAsync<TResult, T1, T2, T3, T4>(arg1, arg2, arg3, arg4, route, caller).GetAwaiter().GetResult();

    protected Task<TResult> PostAsync<TResult, T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => _callAsync<TResult>(HttpVerbs.Post, route, caller, arg1, arg2, arg3, arg4);

    protected void Put<T1, T2>(T1 arg1, T2 arg2, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => PutAsync<T1, T2>(arg1, arg2, route, caller).GetAwaiter().GetResult();

    protected Task PutAsync<T1, T2>(T1 arg1, T2 arg2, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => _callAsync<object>(HttpVerbs.Put, route, caller, arg1, arg2);

    protected void Put<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => PutAsync<T1, T2, T3>(arg1, arg2, arg3, route, caller).GetAwaiter().GetResult();

    protected Task PutAsync<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => _callAsync<object>(HttpVerbs.Put, route, caller, arg1, arg2, arg3);

    protected void Delete<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => DeleteAsync<T1, T2, T3, T4>(arg1, arg2, arg3, arg4, route, caller).GetAwaiter().GetResult();

    protected Task DeleteAsync<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, [CallerMemberName] string route = null, [CallerMemberName] string caller = null)
        => _callAsync<object>(HttpVerbs.Delete, route, caller, arg1, arg2, arg3, arg4);

    private Task<TResult> _callAsync<TResult>(HttpVerbs verb, string route, string caller, params object[] arguments)
    {
        var parameters = GetType().GetMethod(caller).GetParameters();
        var query = new Dictionary<string, object>();
        Token token = null;
        object body = null;

        for (int i = 0; i < arguments.Length; i++)
        {
            var argument = arguments[i];
            if (argument is Token argumentToken)
                token = argumentToken;
            else if (argument != null && !(argument is Array) && Type.GetTypeCode(argument.GetType()) == TypeCode.Object)
                body = argument;
            else
                query[parameters[i].Name] = argument;
        }

        if (route.EndsWith("Async"))
            route = route[..^"Async".Length];

        return SendAsync<TResult>(verb, _computeRoute(route) + RestRequest.ToQueryString(query), token?.LICENCEINFOID, body);
    }

    #endregion

    #region Users

    protected Task<T> InternalGetAsync<T>(Token token, string route)
    {
        return SendAsync<T>(HttpVerbs.Get, _computeRoute(route), token?.LICENCEINFOID);
    }

    protected Task<T> InternalPostAsync<T>(Token token, string route, object body)
    {
        return SendAsync<T>(HttpVerbs.Post, _computeRoute(route), token?.LICENCEINFOID, body);
    }

    protected Task InternalPostAsync(Token token, string route, object body)
    {
        return InternalPostAsync<object>(token, route, body);
    }

    protected Task InternalPutAsync(Token token, string route, object body)
    {
        return SendAsync<object>(HttpVerbs.Put, _computeRoute(route), token?.LICENCEINFOID, body);
    }

    protected Task<T> InternalDeleteAsync<T>(Token token, string route)
    {
        return SendAsync<T>(HttpVerbs.Delete, _computeRoute(route), token?.LICENCEINFOID);
    }

    protected Task InternalDeleteAsync(Token token, string route)
    {
        return InternalDeleteAsync<object>(token, route);
    }

    #endregion
}
