/*
 * Builds one HTTP call step by step and sends it through an IHttpClient, returning the reply
 * decoded as T. The setter methods each return the same instance, so calls can be chained.
 * CreateRequestMessage then joins hostname, route and escaped query into a URL and copies the
 * headers and body onto a new message. SendAsync turns a failing status into an ApiException;
 * otherwise it returns raw bytes or JSON-decoded content. The instance owns its client and
 * disposes it, including one it creates itself.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Ixsato.Licence.ClientServices.REST.Common.Exceptions;
using Ixsato.Licence.ClientServices.REST.Common.Extensions;
using Ixsato.Licence.Services.Exceptions;
using Newtonsoft.Json;

#endregion

namespace Ixsato.Licence.ClientServices.REST.Common
{
    public partial class RestRequest : IDisposable
    {
        #region Fields

        /// <summary>
        /// Keyed by name, so each header holds a single value, and a later AddHeader with the same
        /// name replaces the earlier value. The headers are copied onto every message that
        /// CreateRequestMessage builds.
        /// </summary>
        private readonly Dictionary<string, string> _headers;
        /// <summary>
        /// Holds values that are already escaped. When a key has several values, they are joined by
        /// commas in the URL.
        /// </summary>
        private readonly Dictionary<string, string[]> _queryParameters;

        private                   IHttpClient             _client;
        private                   Dictionary<string, string> _escapes;
        private                   HttpVerbs               _verb;
        private                   string                  _route;
        private                   HttpContent             _body;
        private readonly          string                  _hostname;
        /// <summary>
        /// Timeout in seconds. It starts at 0 until the Timeout property is set.
        /// </summary>
        private                   int                     _timeout;

        #endregion

        #region Properties

        public HttpVerbs Verb { get { return _verb; } private set { _verb = value; } }
        public string    Route { get { return _route; } set { _route = value; } }
        public Dictionary<string, string> Headers { get { return _headers; } }
        public Dictionary<string, string[]> QueryParameters { get { return _queryParameters; } }
        public HttpContent               Body { get { return _body; } private set { _body = value; } }
        public IHttpClient               Client { get { return _client; } }
        public string                     Hostname { get { return _hostname; } }

        public int Timeout
        { 
            get 
            { 
                    return _timeout; 
            }
            set
            {
                // Only a changed value reaches the client, converted from seconds, so 30 gives a
                // 30-second TimeSpan. Because the field starts at 0, setting 0 leaves the client's
                // own timeout untouched.
                if (_timeout != value)
                {
                    _timeout = value;

                    _client.Timeout = TimeSpan.FromSeconds(value);
                }
            }
        }

        #endregion

        #region Ctors

        /// <summary>
        /// A null client is replaced by a new RestHttpClient. Either way, this request disposes the
        /// client. The hostname must not be null, because _computeUrl trims it.
        /// </summary>
        public RestRequest(string hostname, IHttpClient client = null)
        {
            _hostname        = hostname;
            this._client     = client ?? new RestHttpClient();

            _headers         = new Dictionary<string, string>();
            _queryParameters = new Dictionary<string, string[]>();
            Verb             = HttpVerbs.Get;
        }

        #endregion

        #region Methods

        public RestRequest AddHeader(string key, string value)
        {
            _headers[key] = value;

            return this;
        }

        public RestRequest AddHeader(string key, object value)
        {
            // The object is encoded the same way a body is, and its text becomes the header value;
            // the read blocks until it finishes. If encoding yields null, the header value is
            // null.
            _headers[key] = HttpHelper.EncodeContent(value)?.ReadAsStringAsync().Result;

            return this;
        }

        public RestRequest ClearHeaders()
        {
            _headers.Clear();

            return this;
        }

        /// <summary>
        /// Replaces any earlier body. The same content instance is attached to each message, and
        /// disposing that message in ExecuteAsync disposes the content as well.
        /// </summary>
        public RestRequest SetBody(HttpContent content)
        {
            Body = content;

            return this;
        }

        public RestRequest SetBody(object body)
        {
            return SetBody(HttpHelper.EncodeContent(body));
        }

        public RestRequest SetBody(string body, string mediatype = "application/json")
        {
            return SetBody(HttpHelper.EncodeContent(body, mediatype));
        }

        public RestRequest SetVerb(HttpVerbs verb)
        {
            Verb = verb;

            return this;
        }

        public RestRequest SetRoute(string route)
        {
            Route = route;

            return this;
        }

        /// <summary>
        /// Clears earlier parameters first, so each call replaces the whole set. Entries that end
        /// with no value are dropped entirely: a null, an empty string or an empty array.
        /// </summary>
        public RestRequest SetQueryParameters(Dictionary<string, object> queryParameters)
        {
            Encoding unicode = Encoding.Unicode;
            Encoding utf8 = Encoding.UTF8;

            _queryParameters.Clear();

            foreach (KeyValuePair<string, object> o in queryParameters)
            {
                bool valid = false;
                // Only true arrays take this branch. Any other collection, such as a List, goes to
                // the single-value path and is formatted there as one value by Convert.ToString.
                if (o.Value != null && o.Value.GetType().IsArray)
                {
                    // Every array, an int[] as well, is read item by item.
                    var tmp = ((Array)o.Value).Cast<object>().ToArray();
                    if (tmp != null)
                    {
                        if (tmp.Any())
                        {
                            // Null items become empty strings, so [1, null, 3] gives "1", "", "3"
                            // and later "1,,3" in the URL. These items are formatted with the
                            // current culture.
                            string[] sarray = tmp.Select(x => Convert.ToString(x ?? string.Empty))
                                .ToArray();
                            string[] array = _escapeSpecialCharacters(sarray);
                            if (array?.Any() == true)
                            {
                                _queryParameters.Add(o.Key, array);
                                valid = true;
                            }
                        }
                    }
                }
                else
                {
                    if (o.Value is string)
                    {
                        if (!string.IsNullOrEmpty((string)o.Value))
                        {
                            // The value is re-encoded as UTF-8, and the 1980 limit counts those
                            // bytes: a string of up to 1980 bytes is kept, a longer one falls
                            // through to escaping. Strings kept here are escaped as well, so that
                            // '&', '+' or '#' in a value stay in it.
                            byte[]        bytes     = Encoding.Convert(unicode, utf8, unicode.GetBytes((string)o.Value));
                            var maxRequestLength = 1980;
                            string str = utf8.GetString(bytes);
                            if (bytes.Length <= maxRequestLength)
                            {
                                _queryParameters.Add(o.Key, new[] { _escapeSpecialCharacters(str) });
                                valid = true;
                            }
                        }
                    }

                    if (!valid)
                    {
                        // Non-string values are formatted with the invariant culture, so 1.5
                        // becomes "1.5" whatever the machine's locale.
                        string input = Convert.ToString(o.Value ?? string.Empty, System.Globalization.CultureInfo.InvariantCulture);
                        string value = _escapeSpecialCharacters(input);
                        if (!string.IsNullOrEmpty(value))
                        {
                            _queryParameters.Add(o.Key, new[] { value });
                            valid = true;
                        }
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Builds a new message from the current settings on each call and disposes it once the
        /// reply has been read.
        /// </summary>
        public async Task<T> ExecuteAsync<T>()
        {
            using (HttpRequestMessage request = CreateRequestMessage())
            {
                return await SendAsync<T>(request).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Headers go through Headers.Add, which checks names and values. Content headers such as
        /// Content-Type belong on the body and are rejected here.
        /// </summary>
        public HttpRequestMessage CreateRequestMessage()
        {
            HttpRequestMessage request = HttpHelper.CreateHttpRequestMessage(_computeUrl(), Verb);
            foreach (KeyValuePair<string, string> o in _headers)
            {
                request.Headers.Add(o.Key, o.Value);
            }

            if (Body != null)
                request.Content = Body;

            return request;
        }

        public async Task<T> SendAsync<T>(HttpRequestMessage request)
        {
            // The client's reply is disposed once the result or the exception has been produced.
            using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
            {
                // A non-success status is mapped to an exception from its status and body; only
                // a successful reply is read as T.
                if (!response.IsSuccessStatusCode)
                    throw _getException(response);

                return await _getResponseResult<T>(response).ConfigureAwait(false);
            }
        }

        public T Execute<T>()
        {
            // Blocks the caller. Failures surface wrapped in an AggregateException from Task.Wait,
            // not as ApiException directly. The request's awaits do not resume on the caller's
            // context, so a blocked UI thread does not hold them up.
            return TaskExtension.WaitSynchronously(async () => await ExecuteAsync<T>().ConfigureAwait(false));
        }

        private string _computeUrl()
        {
            var sb = new StringBuilder();
            // Hostname and route are joined by one slash.
            sb.Append(_hostname.TrimEnd('/') + "/" + _route);
            sb.Append(_computeQuery());
            return sb.ToString();
        }

        /// <summary>
        /// Parameters are written in the dictionary's enumeration order, with '?' before the first
        /// and '&amp;' before each later one. Keys are written as given; only values were escaped.
        /// For example, {"ids": ["1","2"], "q": ["a"]} gives ?ids=1,2&amp;q=a. With no parameters
        /// the result is empty, so no '?' is added.
        /// </summary>
        private string _computeQuery()
        {
            var sb = new StringBuilder();
            bool    isFirst = true;

            // Returns true on the first call only, because it clears the flag through the ref
            // parameter.
            bool IsFirstParameter(ref bool first)
            {
                bool result = first;

                first = false;
                return result;
            }

            foreach (KeyValuePair<string, string[]> o1 in _queryParameters)
                sb.AppendFormat("{0}{1}={2}", IsFirstParameter(ref isFirst) ? '?' : '&', o1.Key, string.Join(",", o1.Value));
            return sb.ToString();
        }

        private async Task<T> _getResponseResult<T>(HttpResponseMessage response)
        {
            // Octet-stream replies are returned as raw bytes, so T must be byte[] or object. Any
            // other T fails in the cast with an InvalidCastException.
            if (response.Content?.Headers.Any(x => x.Key == "Content-Type" && x.Value.Contains("application/octet-stream")) == true)
            {
                byte[] o = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return (T)(object)o;
            }
            else
            {
                string o = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return JsonConvert.DeserializeObject<T>(o);
            }
        }

        private string[] _escapeSpecialCharacters(string[] values)
        {
            return values.Select(v => _escapeSpecialCharacters(Convert.ToString(v)))
                        .ToArray();
        }

        /// <summary>
        /// Null and empty input is returned unchanged, which lets SetQueryParameters treat it as
        /// having no value.
        /// </summary>
        private string _escapeSpecialCharacters(string value)
        {
            if (_escapes                   == null)
                _escapes                  =  new Dictionary<string, string>();
            if (string.IsNullOrEmpty(value))
                return value;

            return HttpHelper.EscapeDataString(value);
        }

        /// <summary>
        /// An x-ExceptionMessage header takes precedence over the body. All of its values are
        /// joined, and a value starting with "ERROR-" becomes a LicenceException with the text
        /// after those six characters, so "ERROR-Expired" gives "Expired". Any other header text
        /// goes to ApiException.Default along with the status code. Without the header, the body is
        /// read while blocking and passed with the status code.
        /// </summary>
        private ApiException _getException(HttpResponseMessage response)
        {
            if (response.Headers.Contains("x-ExceptionMessage"))
            {
                string value = string.Join(string.Empty, response.Headers.GetValues("x-ExceptionMessage"));
                if (value.StartsWith("ERROR-"))
                    return new LicenceException(value.Substring(6));

                return ApiException.Default(response.StatusCode, value);
            }
            else
                return _getException(response.StatusCode, response.Content?.ReadAsStringAsync().GetAwaiter().GetResult());
        }

        /// <summary>
        /// Disposes the client even when the caller supplied it, so that client should not be used
        /// after this request is disposed.
        /// </summary>
        public void Dispose()
        {
            if (_client != null)
                _client.Dispose();
        }

        #endregion
    }
}
