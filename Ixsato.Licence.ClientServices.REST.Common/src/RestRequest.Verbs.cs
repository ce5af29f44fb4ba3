#region

using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Ixsato.Licence.Services.Exceptions;
using Newtonsoft.Json;

#endregion

namespace Ixsato.Licence.ClientServices.REST.Common
{
    public partial class RestRequest
    {
        #region Fields

        private string _token;

        #endregion

        #region Properties

        /// <summary>
        /// The caller's token; it travels in the "Token" header. Null sends no header.
        /// </summary>
        public string Token
        {
            get { return _token; }
            set
            {
                _token = value;
                if (value != null)
                    AddHeader("Token", value);
            }
        }

        #endregion

        #region Ctors

        /// <summary>
        /// A request to the host named by the options, sent through the given client.
        /// </summary>
        public RestRequest(RestApiServiceOptions options, IHttpClient client)
            : this(options.Hostname, client)
        {
        }

        #endregion

        #region Methods

        public object ExecuteGET() => ExecuteGETAsync().GetAwaiter().GetResult();
        public object ExecutePOST(object body) => ExecutePOSTAsync(body).GetAwaiter().GetResult();
        public object ExecutePUT(object body) => ExecutePUTAsync(body).GetAwaiter().GetResult();
        public object ExecuteDELETE() => ExecuteDELETEAsync().GetAwaiter().GetResult();

        public Task<object> ExecuteGETAsync() => ExecuteAsync(HttpVerbs.Get, null);
        public Task<object> ExecutePOSTAsync(object body) => ExecuteAsync(HttpVerbs.Post, body);
        public Task<object> ExecutePUTAsync(object body) => ExecuteAsync(HttpVerbs.Put, body);
        public Task<object> ExecuteDELETEAsync() => ExecuteAsync(HttpVerbs.Delete, null);

        /// <summary>
        /// Sends the request with the verb and body given. The answer comes back as read from the
        /// reply: raw bytes for an octet-stream, else the JSON value, or null for an empty body.
        /// </summary>
        public Task<object> ExecuteAsync(HttpVerbs verb, object body)
        {
            SetVerb(verb);
            if (body != null)
                SetBody(body);

            return ExecuteAsync<object>();
        }

        /// <summary>
        /// Builds "?key=value&amp;..." from the parameters by the rules of SetQueryParameters: null and
        /// empty values are left out, array items are joined with commas. No parameters give "".
        /// </summary>
        public static string ToQueryString(Dictionary<string, object> queryParameters)
        {
            if (queryParameters == null)
                return string.Empty;

            using (var request = new RestRequest(string.Empty))
            {
                return request.SetQueryParameters(queryParameters)._computeQuery();
            }
        }

        /// <summary>
        /// Maps a refused reply to the exception its error body names (the body of the licence API:
        /// Message, StatusCode, Type). A body that is not such JSON, or has no StatusCode, gives the
        /// default exception of the status code.
        /// </summary>
        private static ApiException _getException(HttpStatusCode statusCode, string body)
        {
            ApiResponseException error = null;
            try
            {
                error = JsonConvert.DeserializeObject<ApiResponseException>(body ?? string.Empty);
            }
            catch (JsonException)
            {
            }

            return error != null && error.StatusCode != default
                ? ApiException.FromResponse(error)
                : ApiException.Default(statusCode, null);
        }

        #endregion
    }
}
