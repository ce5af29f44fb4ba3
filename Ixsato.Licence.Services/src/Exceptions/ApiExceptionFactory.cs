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
            /// Creates the default exception of the response's status code and message, keeping the
            /// response's type and datas; with no response, a server error.
            /// </summary>
            internal static ApiException CreateInstance(ApiResponseException? response)
            {
                if (response is null)
                    return ApiException.Default(HttpStatusCode.InternalServerError, null);

                var unknown = ApiException.Default(response.StatusCode, response.Message);
                return unknown is ApiServerException
                    ? new ApiServerException(response, unknown.Message)
                    : new ApiClientException(response, unknown.Message);
            }
        }
    }
}
