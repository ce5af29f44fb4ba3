namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// This exception could be thrown when content not found on specified path (404).
    /// </summary>
    public partial class ApiNotFoundException : ApiException
    {
        /// <summary>
        /// Create Default NotFoundException based on error response.
        /// </summary>
        /// <param name="response">The error response.</param>
        /// <returns>ApiNotFoundException</returns>
        [ExceptionFactory(ExceptionType.NotFoundException_Default)]
        private static ApiNotFoundException Default(ApiResponseException response)
            => new ApiNotFoundException(http404, "Default.NotFound", $"{response.Datas["Path"]} not found.", response);

        /// <summary>
        /// Create Default NotFoundException based Message
        /// </summary>
        /// <param name="message">The error message</param>
        /// <returns>ApiNotFoundException</returns>
        public static ApiNotFoundException Default(string message)
            => new ApiNotFoundException(http404, "Default.NotFound", $"{message} not found.");

        /// <summary>
        /// Creates an application expired result. (Not found)
        /// </summary>
        /// <returns>ApiNotFoundException</returns>
        [ExceptionFactory(ExceptionType.NotFoundException_ActionExpired)]
        public static ApiNotFoundException ActionExpired()
            => new ApiNotFoundException(http404, "ActionExpired", "The requested action was expired.");

        /// <summary>
        /// Creates an invalid API key name error. (Not found)
        /// </summary>
        /// <returns>ApiNotFoundException</returns>
        [ExceptionFactory(ExceptionType.NotFoundException_InvalidApiKeyName)]
        public static ApiNotFoundException InvalidApiKeyName()
            => new ApiNotFoundException(http404, "InvalidApiKeyName", "The provided api key name was invalid.");

        /// <summary>
        /// Creates an application id not found error. (Not found)
        /// </summary>
        /// <returns>ApiNotFoundException</returns>
        [ExceptionFactory(ExceptionType.NotFoundException_InvalidApplicationId)]
        public static ApiNotFoundException InvalidApplicationId()
            => new ApiNotFoundException(http404, "InvalidApplicationId", "The requested application id was not found.");

        /// <summary>
        /// Creates a group id not found error. (Not found)
        /// </summary>
        /// <returns>ApiNotFoundException</returns>
        [ExceptionFactory(ExceptionType.NotFoundException_InvalidGroupId)]
        public static ApiNotFoundException InvalidGroupId()
            => new ApiNotFoundException(http404, "InvalidGroupId", "The requested group id was not found.");

        /// <summary>
        /// Creates a hardware id not found error. (Not found)
        /// </summary>
        /// <returns>ApiNotFoundException</returns>
        [ExceptionFactory(ExceptionType.NotFoundException_InvalidHardwareId)]
        public static ApiNotFoundException InvalidHardwareId()
            => new ApiNotFoundException(http404, "InvalidHardwareId", "The requested hardware id was not found.");

        /// <summary>
        /// Creates an order id not found error. (Not found)
        /// </summary>
        /// <returns>ApiNotFoundException</returns>
        [ExceptionFactory(ExceptionType.NotFoundException_InvalidOrderId)]
        public static ApiNotFoundException InvalidOrderId()
            => new ApiNotFoundException(http404, "InvalidOrderId", "The requested order id was not found.");

        /// <summary>
        /// Creates an organization id not found error. (Not found)
        /// </summary>
        /// <returns>ApiNotFoundException</returns>
        [ExceptionFactory(ExceptionType.NotFoundException_InvalidOrganizationId)]
        public static ApiNotFoundException InvalidOrganizationId()
            => new ApiNotFoundException(http404, "InvalidOrganizationId", "The requested organization id was not found.");

        /// <summary>
        /// Creates an package id not found error. (Not found)
        /// </summary>
        /// <returns>ApiNotFoundException</returns>
        [ExceptionFactory(ExceptionType.NotFoundException_InvalidPackageId)]
        public static ApiNotFoundException InvalidPackageId()
            => new ApiNotFoundException(http404, "InvalidPackageId", "The requested package id was not found.");

        /// <summary>
        /// Creates an user id not found error. (Not found)
        /// </summary>
        /// <returns>ApiNotFoundException</returns>
        [ExceptionFactory(ExceptionType.NotFoundException_InvalidUserId)]
        public static ApiNotFoundException InvalidUserId()
            => new ApiNotFoundException(http404, "InvalidUserId", "The requested user id was not found.");

        /// <summary>
        /// Creates a provided license was expired error. (Not found)
        /// </summary>
        /// <returns>ApiNotFoundException</returns>
        [ExceptionFactory(ExceptionType.NotFoundException_LicenceExpired)]
        public static ApiNotFoundException LicenceExpired()
            => new ApiNotFoundException(http404, "LicenceExpired", "The provided license was expired.");

        /// <summary>
        /// Creates a no license found error. (Not found)
        /// </summary>
        /// <returns>ApiNotFoundException</returns>
        [ExceptionFactory(ExceptionType.NotFoundException_NoLicence)]
        public static ApiNotFoundException NoLicence()
            => new ApiNotFoundException(http404, "NoLicence", "No license found for the current hardware.");

        /// <summary>
        /// Creates a package not linked with application. (Not found)
        /// </summary>
        /// <returns>ApiNotFoundException</returns>
        [ExceptionFactory(ExceptionType.NotFoundException_PackageApplicationLink)]
        public static ApiNotFoundException PackageApplicationLink()
            => new ApiNotFoundException(http404, "PackageApplicationLink", "The provided package is not linked with current application.");
    }
}
