using System.Net;

namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// A server error (5xx) that no other exception names.
    /// </summary>
    public class ApiServerException : ApiException
    {
        public ApiServerException(HttpStatusCode httpStatusCode, string code, string message)
            : base(httpStatusCode, code, message)
        {
        }

        /// <summary>
        /// Initializes a new instance from a response whose type no factory names: it keeps the
        /// response's status, type and datas.
        /// </summary>
        internal ApiServerException(ApiResponseException response, string message)
            : base(response.StatusCode, response.Type, message, response)
        {
        }
    }
}
