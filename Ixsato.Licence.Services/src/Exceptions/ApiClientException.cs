using System.Net;

namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// A client error that no other exception names.
    /// </summary>
    public class ApiClientException : ApiException
    {
        /// <summary>
        /// Initializes a new instance; fallbackMessage is used when message is null.
        /// </summary>
        public ApiClientException(HttpStatusCode httpStatusCode, string code, string? message, string fallbackMessage)
            : base(httpStatusCode, code, message ?? fallbackMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance from a response whose type no factory names: it keeps the
        /// response's status, type and datas.
        /// </summary>
        internal ApiClientException(ApiResponseException response, string message)
            : base(response.StatusCode, response.Type, message, response)
        {
        }
    }
}
