/*
 * Lists the error types in one block per exception class, each named "<class name without
 * Api>_<code>", the form that ApiException's code constructor builds and parses with
 * Enum.TryParse. That parse is case-sensitive, so a member's spelling must match the code exactly.
 */
namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// The error types exchanged with the licence server: those of Ixsato.Licence.Client.Domain.Enums.ExceptionType, and the marker InternalServerError.
    /// </summary>
    public enum ExceptionType
    {
        /// <summary>
        /// Each block starts at a fixed value and its later members count on from it, so inserting
        /// a member shifts the values of those after it in the block.
        /// </summary>
        BadRequestException_Default = 0,
        BadRequestException_ArgumentInvalid,
        BadRequestException_ArgumentNull,
        BadRequestException_BorrowLicenceDate,
        BadRequestException_BorrowSharedLicenceIsOutOrderExpiration,
        BadRequestException_BorrowSharedLicenceIsOutTokenExpiration,
        BadRequestException_InvalidAccount,
        BadRequestException_InvalidEmail,
        BadRequestException_InvalidLanguageCode,
        BadRequestException_InvalidLicence,
        BadRequestException_InvalidPassword,
        BadRequestException_InvalidPasswordCondition,
        BadRequestException_PackageApplicationLinkAlreadyExist,
        BadRequestException_PackageNotAcceptLicenceType,
        BadRequestException_UserAlreadyExist,
        BadRequestException_InvalidOrderDate,
        BadRequestException_UnsupportedApiVersion,
        BadRequestException_InvalidApiKey,
        BadRequestException_ApiKeyHardwareIdRequired,
        BadRequestException_InvalidSubGroup,
        BadRequestException_SubGroupAlreadyExist,
        BadRequestException_SubUserAlreadyExist,
        BadRequestException_InvalidRightAccess,
        /// <summary>
        /// Number 23 of this block; its lower-case start must match the code exactly for the parse
        /// to find it.
        /// </summary>
        BadRequestException_userAgreement_GDPR_NotAccepted,

        /// <summary>
        /// Starts at 200, leaving room after BadRequest's 0 to 23; AllLicenceAreUsed is 201.
        /// </summary>
        UnauthorizedException_Default = 200,
        UnauthorizedException_AllLicenceAreUsed,
        UnauthorizedException_CredentialsError,
        UnauthorizedException_DeviceLimit,
        UnauthorizedException_OrderLimitLicence,
        UnauthorizedException_InvalidConnectionType,
        UnauthorizedException_InvalidTargetUserRole,

        /// <summary>
        /// Starts at 400; the block runs to InvalidHardwareId at 412.
        /// </summary>
        NotFoundException_Default = 400,
        NotFoundException_ActionExpired,
        NotFoundException_InvalidApplicationId,
        NotFoundException_InvalidOrderId,
        NotFoundException_InvalidPackageId,
        NotFoundException_InvalidUserId,
        NotFoundException_LicenceExpired,
        NotFoundException_NoLicence,
        NotFoundException_PackageApplicationLink,
        NotFoundException_InvalidApiKeyName,
        NotFoundException_InvalidGroupId,
        NotFoundException_InvalidOrganizationId,
        NotFoundException_InvalidHardwareId,

        /// <summary>
        /// Starts at 600; MethodError is 601.
        /// </summary>
        InternalServerErrorException_Default = 600,
        /// <summary>
        /// InternalServerError follows as 602; it is the code constructor's starting type, kept
        /// when the parse finds no match.
        /// </summary>
        InternalServerErrorException_MethodError,

        /// <summary>
        /// Marks a server error with no factory of its own: FromResponse maps it to the unknown
        /// exception, and a factory tagged with it is never registered.
        /// </summary>
        InternalServerError,
    }
}
