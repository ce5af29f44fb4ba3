using System.Net;
using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// Base of the Api*Exception types. Exposes status code and ExceptionType read-only.
    /// </summary>
    public class ApiException : Exception
    {
        private readonly HttpStatusCode _statusCode;
        private readonly ExceptionType _exceptionType;

        /// <summary>
        /// Kept beside the constructor below, so the Api*Exception types that add no members are
        /// still created without arguments.
        /// </summary>
        public ApiException()
        {
        }

        /// <summary>
        /// Builds the exception from the server's error: its ExceptionType code, the HTTP status
        /// code and a message.
        /// </summary>
        public ApiException(int type, int statusCode, string message)
            : base(message)
        {
            _exceptionType = (ExceptionType)type;
            _statusCode = (HttpStatusCode)statusCode;
        }

        public HttpStatusCode StatusCode => _statusCode;
        public ExceptionType ExceptionType => _exceptionType;
    }
}
