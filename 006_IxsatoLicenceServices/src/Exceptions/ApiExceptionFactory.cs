using System.Net;

namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// Builds the exceptions that no ExceptionFactory method names.
    /// </summary>
    internal static class ApiExceptionFactory
    {
        internal static class UnknownApiException
        {
            /// <summary>
            /// Creates the default exception of the response's status code and message; with no
            /// response, a server error.
            /// </summary>
            internal static ApiException CreateInstance(ApiResponseException? response)
                => response is null
                    ? ApiException.Default(HttpStatusCode.InternalServerError, null)
                    : ApiException.Default(response.StatusCode, response.Message);
        }
    }
}
