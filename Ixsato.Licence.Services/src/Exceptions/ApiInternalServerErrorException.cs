using System.Collections.Generic;

namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// This exception could be thrown when a internal server error occourds inside the service (500).
    /// </summary>
    public partial class ApiInternalServerErrorException : ApiException
    {
        /// <summary>
        /// Create Default InternalServerErrorException based on error response.
        /// </summary>
        /// <param name="response">The error response</param>
        /// <returns>ApiInternalServerErrorException</returns>
        [ExceptionFactory(ExceptionType.InternalServerErrorException_Default)]
        private static ApiInternalServerErrorException Default(ApiResponseException response)
            => new ApiInternalServerErrorException(http500, "Default.InternalServerError", $"An internal server error occoured.", response);

        /// <summary>
        /// Create Default InternalServerErrorException based message.
        /// </summary>
        /// <param name="message">The error message (Default: An internal server error occoured.)</param>
        /// <returns>ApiInternalServerErrorException</returns>
        public static ApiInternalServerErrorException Default(string? message = null)
            => new ApiInternalServerErrorException(http500, "Default.InternalServerError", message ?? "An internal server error occoured.");

        /// <summary>
        /// Creates MethodError InternalServerErrorException based on error response.
        /// </summary>
        /// <param name="response">The error response.</param>
        /// <returns>ApiInternalServerErrorException</returns>
        [ExceptionFactory(ExceptionType.InternalServerErrorException_MethodError)]
        private static ApiInternalServerErrorException MethodError(ApiResponseException response)
        {
            // Reads both "MethodName" and "Description" from the response data, so a response
            // without Datas or without either key throws here instead of producing this exception.
            // The code becomes "MethodError." followed by the method name.
            return new ApiInternalServerErrorException(
                http500,
                "MethodError."+ response.Datas["MethodName"],
            $"Server error: {response.Datas["Description"]} in {response.Datas["MethodName"]}",
            response);

        }
        /// <summary>
        /// Creates MethodError InternalServerErrorException based description and method name.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="methodName">Name of the method (Default: from the caller)</param>
        /// <returns>ApiInternalServerErrorException</returns>
        public static ApiInternalServerErrorException MethodError(string description, [System.Runtime.CompilerServices.CallerMemberName] string? methodName = null)
        {
            // Falls back to "UnknownSource" when the caller passes null explicitly. The same keys
            // are stored in the data dictionary so that the response-based MethodError can rebuild
            // this exception later.
            return new ApiInternalServerErrorException
            (
                http500,
                "MethodError." + (methodName ?? "UnknownSource"),
                $"Server error: {description} in {methodName ?? "UnknownSource"}",
                new Dictionary<string, object>
                {
                    { "Description", description },
                    { "MethodName", methodName ?? "UnknownSource" }
                }
            );
        }
    }
}
