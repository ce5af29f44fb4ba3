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

        public HttpStatusCode StatusCode => _statusCode;
        public ExceptionType ExceptionType => _exceptionType;
    }
}
