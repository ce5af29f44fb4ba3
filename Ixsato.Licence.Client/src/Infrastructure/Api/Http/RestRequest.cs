/*
 * Builds and sends one HTTP call through a fluent setup: the setters only store verb, route, JSON
 * body, query and headers, which are read when ExecuteAsync runs. ExecuteAsync joins hostname,
 * route and escaped query into the URL and sends through the IHttpClient under an optional
 * per-call timeout. It then turns the response into T by type: raw text for object, text for
 * string, bytes for byte[], JSON deserialization otherwise. Error statuses, except under object,
 * are read from the server's JSON error body and thrown as ApiException.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Ixsato.Licence.Client.Domain.Exceptions;
using Newtonsoft.Json;

namespace Ixsato.Licence.Client.Infrastructure.Api.Http
{
  public class RestRequest : IDisposable
  {
    private readonly string _hostname;
    private readonly IHttpClient _httpClient;
    /// <summary>
    /// True only when the constructor made its own client; Dispose checks it so that a passed-in
    /// client is left to its owner.
    /// </summary>
    private readonly bool _ownsClient;
    private HttpVerbs _verb;
    private string _route;
    private object _body;
    private Dictionary<string, object> _queryParameters;
    private Dictionary<string, object> _headers;

    /// <summary>
    /// Gets or sets a value indicating the request timeout period in milliseconds.
    /// </summary>
    public int Timeout { get; set; }

    /// <summary>
    /// Hostname is the absolute URL prefix, scheme included, to which the route is appended as is;
    /// a null, empty or blank one throws before anything is stored.
    /// </summary>
    public RestRequest(string hostname, IHttpClient httpClient = null)
    {
      if (string.IsNullOrWhiteSpace(hostname))
        throw new ArgumentNullException(nameof(hostname));

      _hostname = hostname;
      _ownsClient = httpClient == null;
      _httpClient = httpClient ?? new RestHttpClient();
    }

    #region Fluent Interface

    public RestRequest SetVerb(HttpVerbs verb)
    {
      _verb = verb;
      return this;
    }

    public RestRequest SetRoute(string route)
    {
      _route = route;
      return this;
    }

    public RestRequest SetBody(object body)
    {
      _body = body;
      return this;
    }

    public RestRequest SetQueryParameters(Dictionary<string, object> qp)
    {
      _queryParameters = qp;
      return this;
    }

    public RestRequest AddHeader(string key, object value)
    {
      _headers ??= new Dictionary<string, object>();
      // Dictionary.Add throws ArgumentException when the same header name is added twice to one
      // request.
      _headers.Add(key, value);
      return this;
    }

    #endregion Fluent Interface

    #region Execution

    /// <summary>
    /// Blocks the calling thread until the call ends; GetResult rethrows the original exception,
    /// not an AggregateException.
    /// </summary>
    public T Execute<T>()
    {
      return ExecuteAsync<T>().GetAwaiter().GetResult();
    }

    /// <summary>
    /// A Timeout above 0 cancels the call once it has run that long, as the client's own timeout
    /// does (TaskCanceledException); 0 leaves only the client's timeout.
    /// </summary>
    public async Task<T> ExecuteAsync<T>()
    {
      string url = BuildUrl();

      using HttpRequestMessage requestMessage = new HttpRequestMessage
      {
        RequestUri = new Uri(url),
        Method = new HttpMethod(_verb.ToString()),
        Content = CreateContent()
      };

      //set headers
      if (_headers != null)
      {
        foreach (var h in _headers)
        {
          // Headers go on the request, not on its content, so content headers such as Content-Type
          // cannot be added this way.
          requestMessage.Headers.Add(h.Key, h.Value.ToString());
        }
      }

      using CancellationTokenSource timeout = new CancellationTokenSource(Timeout > 0 ? Timeout : System.Threading.Timeout.Infinite);
      using HttpResponseMessage httpResponse = await _httpClient.SendAsync(requestMessage, timeout.Token);

      //Response return
      if (typeof(T) == typeof(object))
      {
        // Under object the body text is returned whatever the status, so no error is thrown here.
        string errorContent = await httpResponse.Content.ReadAsStringAsync();
        return (T)(object)(errorContent ?? httpResponse.ReasonPhrase);
      }

      if (typeof(T) == typeof(string))
      {
        string content = await httpResponse.Content.ReadAsStringAsync();

        if (httpResponse.IsSuccessStatusCode)
          return (T)(object)content;

        //try to read and interpret error
        ApiErrorResponse error = ReadError(content, httpResponse);
        // The status code comes from the parsed error body, so a JSON error without StatusCode
        // reports 0.
        throw new ApiException(error.Type, error.StatusCode, $"{httpResponse.ReasonPhrase}:{error.Message}");
      }

      // Bytes are returned on success; an error status is read and thrown as below.
      if (typeof(T) == typeof(byte[]) && httpResponse.IsSuccessStatusCode)
      {
        return (T)(object)await httpResponse.Content.ReadAsByteArrayAsync();
      }
      else
      {
        // Also reached for byte[] with an error status, so that case is read as text and thrown.
        string responseString = await httpResponse.Content.ReadAsStringAsync();
        if (httpResponse.IsSuccessStatusCode)
          return JsonConvert.DeserializeObject<T>(responseString);

        //try to read and interpret error
        ApiErrorResponse error = ReadError(responseString, httpResponse);
        // Unlike the string branch, the status code is the HTTP one and the server's message is
        // not included.
        throw new ApiException(error.Type, (int)httpResponse.StatusCode, $"{httpResponse.ReasonPhrase}");
      }
    }

    #endregion Execution

    #region Helpers

    private string BuildUrl()
    {
      string url = $"{_hostname}{_route}";

      if (_queryParameters != null && _queryParameters.Count > 0)
      {
        StringBuilder queryBuilder = new StringBuilder("?");
        int count = 0;

        foreach (var kvp in _queryParameters)
        {
          string value = kvp.Value?.ToString() ?? string.Empty;
          queryBuilder.Append($"{kvp.Key}={Uri.EscapeDataString(value)}");
          // Puts the separator between pairs only, none after the last.
          if (count < _queryParameters.Count - 1)
            queryBuilder.Append("&");
          count++;
        }

        url += queryBuilder.ToString();
      }

      return url;
    }

    /// <summary>
    /// An empty or non-JSON error body (an HTML error page, say) gives only the HTTP status code.
    /// </summary>
    private static ApiErrorResponse ReadError(string content, HttpResponseMessage httpResponse)
    {
      try
      {
        // DeserializeObject returns null for an empty body or a JSON null, so the HTTP status is
        // used then as well.
        return JsonConvert.DeserializeObject<ApiErrorResponse>(content) ?? new ApiErrorResponse { StatusCode = (int)httpResponse.StatusCode };
      }
      catch (JsonException)
      {
        return new ApiErrorResponse { StatusCode = (int)httpResponse.StatusCode };
      }
    }

    private HttpContent CreateContent()
    {
      if (_body == null)
        return null;

      return new StringContent(JsonConvert.SerializeObject(_body), Encoding.Default, "application/json");
    }

    #endregion Helpers

    #region IDisposable Logic

    public void Dispose()
    {
      if (_ownsClient)
        _httpClient?.Dispose();
    }

    #endregion IDisposable Logic

    /// <summary>
    /// Represents the schema in which the server error is returned in
    /// </summary>
    private class ApiErrorResponse
    {
      public string Message { get; set; }
      public int Type { get; set; }
      public int StatusCode { get; set; }
    }
  }
}
