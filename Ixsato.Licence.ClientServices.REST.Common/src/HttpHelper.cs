using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace Ixsato.Licence.ClientServices.REST.Common;

/// <summary>
/// Builds the messages, bodies and escaped values the requests send.
/// </summary>
public static class HttpHelper
{
    /// <summary>
    /// The object as a JSON body; null gives no body.
    /// </summary>
    public static HttpContent EncodeContent(object content)
    {
        return content != null
            ? EncodeContent(JsonConvert.SerializeObject(content), "application/json")
            : null;
    }

    /// <summary>
    /// The text as a UTF-8 body of the given media type.
    /// </summary>
    public static HttpContent EncodeContent(string content, string mediaType)
    {
        return new StringContent(content, Encoding.UTF8, mediaType);
    }

    public static HttpRequestMessage CreateHttpRequestMessage(string url, HttpVerbs verb)
    {
        return new HttpRequestMessage(new HttpMethod(verb.ToString().ToUpperInvariant()), url);
    }

    public static string EscapeDataString(string value)
    {
        return Uri.EscapeDataString(value);
    }
}
