using System.Net;

using Ixsato.Licence.Services.Common.Exceptions;

namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// This exception could be thrown when a request is invalid (400).
    /// </summary>
    public partial class ApiBadRequestException
    {
        /// <summary>
        /// Initializes a new instance; without a message, the error type's text from ApiExceptions is used.
        /// </summary>
        private ApiBadRequestException(ExceptionType exceptionType, string? message = null)
            : base(HttpStatusCode.BadRequest, exceptionType, message ?? ApiExceptions.ResourceManager.GetString(exceptionType.ToString(), ApiExceptions.Culture))
        {
        }
    }
}
