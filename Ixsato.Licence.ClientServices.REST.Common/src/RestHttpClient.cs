using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Ixsato.Licence.ClientServices.REST.Common;

/// <summary>
/// Represents a specialized client to use to implement rest service client.
/// </summary>
public class RestHttpClient : HttpClient, IHttpClient
{
    /// <summary>
    /// HttpRequestHeaders explicitly declared there.
    /// </summary>
    HttpRequestHeaders IHttpClient.DefaultRequestHeaders => DefaultRequestHeaders;

    /// <summary>
    /// Send a GET request to the specified Uri as an asynchronous operation.
    /// </summary>
    /// <param name="requestUri"></param>
    /// <returns></returns>
    Task<HttpResponseMessage> IHttpClient.GetAsync(string requestUri)
    {
        // Explicit interface members forward to the inherited HttpClient methods, letting
        // ClientBase depend on IHttpClient while tests can substitute another implementation.
        return GetAsync(requestUri);
    }

    /// <summary>
    /// Send a POST request to the specified Uri as an asynchronous operation.
    /// </summary>
    /// <param name="requestUri"></param>
    /// <param name="content"></param>
    /// <returns></returns>
    Task<HttpResponseMessage> IHttpClient.PostAsync(string requestUri, HttpContent content)
    {
        return PostAsync(requestUri, content);
    }

    /// <summary>
    /// Send a PUT request to the specified Uri as an asynchronous operation.
    /// </summary>
    /// <param name="requestUri"></param>
    /// <param name="content"></param>
    /// <returns></returns>
    Task<HttpResponseMessage> IHttpClient.PutAsync(string requestUri, HttpContent content)
    {
        return PutAsync(requestUri, content);
    }

    /// <summary>
    /// Send a DELETE request to the specified Uri as an asynchronous operation.
    /// </summary>
    /// <param name="requestUri"></param>
    /// <returns></returns>
    Task<HttpResponseMessage> IHttpClient.DeleteAsync(string requestUri)
    {
        return DeleteAsync(requestUri);
    }

    /// <summary>
    /// Request timeout explicitly declared there.
    /// </summary>
    TimeSpan IHttpClient.Timeout
    {
        get { return Timeout; }
        // HttpClient rejects a timeout change once it has sent its first request, so this setter
        // must be used before any call is made.
        set { Timeout = value; }
    }
}
