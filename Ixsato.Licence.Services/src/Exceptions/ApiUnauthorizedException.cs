using Ixsato.Licence.Database.Enums;
using System.Collections.Generic;
using System.Linq;

namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// This exception could be thrown when actions required login or invalid user role or similar (401).
    /// </summary>
    public partial class ApiUnauthorizedException : ApiException
    {
        /// <summary>
        /// Creates Default Unauthorized result.
        /// </summary>
        /// <returns>ApiUnauthorizedException</returns>
        [ExceptionFactory(ExceptionType.UnauthorizedException_Default)]
        public static ApiUnauthorizedException Default()
            => new ApiUnauthorizedException
            (
                http401, 
                "Default.Unauthorized",
                $"The action requires authentication."
            );

        /// <summary>
        /// Creates a all licence is used error. (Unauthorize)
        /// </summary>
        /// <returns>ApiUnauthorizedException</returns>
        [ExceptionFactory(ExceptionType.UnauthorizedException_AllLicenceAreUsed)]
        public static ApiUnauthorizedException AllLicenceAreUsed()
            => new ApiUnauthorizedException(http401, "AllLicenceAreUsed", "Sorry but all licence are used.");

        /// <summary>
        /// Creates a username, password or client error. (Unauthorize)
        /// </summary>
        /// <returns>ApiUnauthorizedException</returns>
        [ExceptionFactory(ExceptionType.UnauthorizedException_CredentialsError)]
        public static ApiUnauthorizedException CredentialsError()
            => new ApiUnauthorizedException(http401, "CredentialsError", "Username, Password or Client id is wrong.");

        /// <summary>
        /// Creates an invalid connection type error. (Unauthorize)
        /// </summary>
        /// <returns>ApiUnauthorizedException</returns>
        [ExceptionFactory(ExceptionType.UnauthorizedException_InvalidConnectionType)]
        public static ApiUnauthorizedException InvalidConnectionType()
            => new ApiUnauthorizedException(http401, "InvalidConnectionType", "Client connection type is different, please clear your cookies and try again.");

        /// <summary>
        /// Creates a device limit exceed error. (Unauthorize)
        /// </summary>
        /// <returns>ApiUnauthorizedException</returns>
        [ExceptionFactory(ExceptionType.UnauthorizedException_DeviceLimit)]
        public static ApiUnauthorizedException DeviceLimit()
            => new ApiUnauthorizedException(http401, "DeviceLimit", "You are reached your device limit, try sign in again.");

        /// <summary>
        /// Creates an order limit exceed error. (Unauthorize)
        /// </summary>
        /// <returns>ApiUnauthorizedException</returns>
        [ExceptionFactory(ExceptionType.UnauthorizedException_OrderLimitLicence)]
        public static ApiUnauthorizedException OrderLimitLicence()
            => new ApiUnauthorizedException(http401, "OrderLimitLicence", "You are reached your licence order limit, please create another package order to increase your order limit.");

        /// <summary>
        /// Creates an invalid target user role error. (Unauthorize) 
        /// </summary>
        /// <param name="unexpectedRoles">Array of the unexpected roles (Default: All) </param>
        /// <returns>ApiUnauthorizedException</returns>
        public static ApiUnauthorizedException InvalidTargetUserRole(params RoleType[] unexpectedRoles)
        {
            // A null or empty argument is treated as "every role". For example, calling this with
            // no arguments lists all five roles in the message and in the data.
            if (unexpectedRoles == null || !unexpectedRoles.Any())
            {
                unexpectedRoles = new[] { RoleType.SuperAdministrator, RoleType.Administrator, RoleType.Developper, RoleType.Commercial, RoleType.Client };
            }
            // The message joins the roles with ", or ", so Administrator and Client give "role Administrator, or
            // Client". The roles are stored as strings under "UnexpectedRoles".
            return new ApiUnauthorizedException
            (
                    http401, 
                    "InvalidTargetUserRole",
                    $"You cannot perform this action on an user with role {string.Join(", or ", unexpectedRoles)}.",
                    new Dictionary<string, object?>
                    {
                        { "UnexpectedRoles",unexpectedRoles.Select(r=>r.ToString()) },
                    }
            );
        }

        /// <summary>
        /// Creates an invalid target user role error. (Unauthorize)
        /// </summary>
        /// <param name="response">The error response.</param>
        /// <returns>ApiUnauthorizedException</returns>
        [ExceptionFactory(ExceptionType.UnauthorizedException_InvalidTargetUserRole)]
        private static ApiUnauthorizedException _invalidTargetUserRole(ApiResponseException response)
        {
            // The error code takes the status code's enum name as its suffix, for example
            // "InvalidTargetUserRole.Unauthorized". The response's own message is kept when it has
            // one.
            return new ApiUnauthorizedException
            (
                    http401,
                    "InvalidTargetUserRole." + response.StatusCode.ToString(),
                    response.Message ?? $"Your action is unauthorized.",
                    response
            );
        }
    }
}
