using System.Runtime.CompilerServices;

using Ixsato.Licence.Database.Enums;
using Ixsato.Licence.Services.Common.Exceptions;

namespace Ixsato.Licence.Services.Exceptions
{
    public partial class ApiBadRequestException : ApiException
    {
        // 400 BAD REQUEST - Default
        [ExceptionFactory(ExceptionType.BadRequestException_Default)]
        private static ApiBadRequestException Default(ApiResponseException response) => new(response.Type);

        // 400 BAD REQUEST - Invalid argument
        [ExceptionFactory(ExceptionType.BadRequestException_ArgumentInvalid)]
        private static ApiBadRequestException ArgumentInvalid(ApiResponseException response) => new(response.Type, $"Invalid argument.");

        // 400 BAD REQUEST - Invalid argument
        public static ApiBadRequestException ArgumentInvalid (string paramName, [CallerMemberName] string methodName = null) => new(ExceptionType.BadRequestException_ArgumentInvalid, $"Argument '{paramName}' is invalid in method '{methodName}'.");

        // 400 BAD REQUEST - Argument null
        [ExceptionFactory(ExceptionType.BadRequestException_ArgumentNull)]
        private static ApiBadRequestException ArgumentNull(ApiResponseException response) => new(response.Type, $"Invalid argument.");

        // 400 BAD REQUEST - Argument null
        public static ApiBadRequestException ArgumentNull (string paramName, [CallerMemberName] string methodName = null) => new(ExceptionType.BadRequestException_ArgumentNull, $"Argument '{paramName}' cannot be null in method '{methodName}'.");

        // 400 BAD REQUEST - Borrow licence date incorrect
        [ExceptionFactory(ExceptionType.BadRequestException_BorrowLicenceDate)]
        public static ApiBadRequestException BorrowLicenceDate () => new(ExceptionType.BadRequestException_BorrowLicenceDate);

        // 400 BAD REQUEST - Borrow shared licence is out
        [ExceptionFactory(ExceptionType.BadRequestException_BorrowSharedLicenceIsOutOrderExpiration)]
        public static ApiBadRequestException BorrowSharedLicenceIsOutOrderExpiration () => new(ExceptionType.BadRequestException_BorrowSharedLicenceIsOutOrderExpiration);

        // 400 BAD REQUEST - Borrow shared licence is out -token-
        [ExceptionFactory(ExceptionType.BadRequestException_BorrowSharedLicenceIsOutTokenExpiration)]
        public static ApiBadRequestException BorrowSharedLicenceIsOutTokenExpiration () => new(ExceptionType.BadRequestException_BorrowSharedLicenceIsOutTokenExpiration);

        // 400 BAD REQUEST - Invalid account
        [ExceptionFactory(ExceptionType.BadRequestException_InvalidAccount)]
        public static ApiBadRequestException InvalidAccount () => new(ExceptionType.BadRequestException_InvalidAccount);

        // 400 BAD REQUEST - Invalid apikey
        [ExceptionFactory( ExceptionType.BadRequestException_InvalidApiKey )]
        public static ApiBadRequestException InvalidApiKey () => new( ExceptionType.BadRequestException_InvalidApiKey );

        // 400 BAD REQUEST - ApiKeyHardware OptionNeeded
        [ExceptionFactory(ExceptionType.BadRequestException_ApiKeyHardwareIdRequired)]
        public static ApiBadRequestException ApiKeyHardwareIdRequired () => new(ExceptionType.BadRequestException_ApiKeyHardwareIdRequired);

        // 400 BAD REQUEST - Invalid email
        [ExceptionFactory(ExceptionType.BadRequestException_InvalidEmail)]
        private static ApiBadRequestException InvalidEmail(ApiResponseException response) => new(response.Type, response.Message);

        // 400 BAD REQUEST - Invalid email
        public static ApiBadRequestException InvalidEmail(string email) => new(ExceptionType.BadRequestException_InvalidEmail, $"Email '{email}' is invalid.");

        // 400 BAD REQUEST - Invalid language code
        [ExceptionFactory(ExceptionType.BadRequestException_InvalidLanguageCode)]
        public static ApiBadRequestException InvalidLanguageCode () => new(ExceptionType.BadRequestException_InvalidLanguageCode);

        // 400 BAD REQUEST - Invalid licence
        [ExceptionFactory(ExceptionType.BadRequestException_InvalidLicence)]
        public static ApiBadRequestException InvalidLicence () => new(ExceptionType.BadRequestException_InvalidLicence);

        // 400 BAD REQUEST - Invalid password
        [ExceptionFactory(ExceptionType.BadRequestException_InvalidPassword)]
        public static ApiBadRequestException InvalidPassword () => new(ExceptionType.BadRequestException_InvalidPassword);

        // 400 BAD REQUEST - Invalid password condition
        [ExceptionFactory(ExceptionType.BadRequestException_InvalidPasswordCondition)]
        public static ApiBadRequestException InvalidPasswordCondition () => new(ExceptionType.BadRequestException_InvalidPasswordCondition);

        // 400 BAD REQUEST - package and application already associated
        [ExceptionFactory(ExceptionType.BadRequestException_PackageApplicationLinkAlreadyExist)]
        public static ApiBadRequestException PackageApplicationLinkAlreadyExist () => new(ExceptionType.BadRequestException_PackageApplicationLinkAlreadyExist);

        // 400 BAD REQUEST - Licence type not permit
        [ExceptionFactory(ExceptionType.BadRequestException_PackageNotAcceptLicenceType)]
        private static ApiBadRequestException PackageNotAcceptLicenceType(ApiResponseException response) => new(response.Type, response.Message);

        // 400 BAD REQUEST - Licence type not permit
        public static ApiBadRequestException PackageNotAcceptLicenceType(LicenceType licenceType) => new(ExceptionType.BadRequestException_PackageNotAcceptLicenceType, $"Package doesn't accept licence type '{licenceType}'.");

        // 400 BAD REQUEST - User already exists
        [ExceptionFactory(ExceptionType.BadRequestException_UserAlreadyExist)]
        public static ApiBadRequestException UserAlreadyExist () => new(ExceptionType.BadRequestException_UserAlreadyExist);

        // 400 BAD REQUEST - Invalid order date
        [ExceptionFactory(ExceptionType.BadRequestException_InvalidOrderDate)]
        public static ApiBadRequestException InvalidOrderDate () => new(ExceptionType.BadRequestException_InvalidOrderDate);

        // 400 BAD REQUEST - Invalid subgroup
        [ExceptionFactory( ExceptionType.BadRequestException_InvalidSubGroup )]
        public static ApiBadRequestException InvalidSubGroup () => new( ExceptionType.BadRequestException_InvalidSubGroup );

        // 400 BAD REQUEST - SubGroup exist
        [ExceptionFactory(ExceptionType.BadRequestException_SubGroupAlreadyExist)]
        public static ApiBadRequestException SubGroupAlreadyExist () => new(ExceptionType.BadRequestException_SubGroupAlreadyExist);

        // 400 BAD REQUEST - Subuser exist
        [ExceptionFactory(ExceptionType.BadRequestException_SubUserAlreadyExist)]
        public static ApiBadRequestException SubUserAlreadyExist () => new(ExceptionType.BadRequestException_SubUserAlreadyExist);

        // 400 BAD REQUEST - GDPR userAgreement not accepted
        [ExceptionFactory(ExceptionType.BadRequestException_userAgreement_GDPR_NotAccepted)]
        public static ApiBadRequestException UserAgreementNotAccepted () => new(ExceptionType.BadRequestException_userAgreement_GDPR_NotAccepted);

        // 400 BAD REQUEST - Right access conditions are invalid.
        [ExceptionFactory(ExceptionType.BadRequestException_InvalidRightAccess)]
        public static ApiBadRequestException InvalidRightAccess() => new(ExceptionType.BadRequestException_InvalidRightAccess);

        // 400 BAD REQUEST - UnsupportedApiVersion.
        public static ApiBadRequestException UnsupportedApiVersion () => new(ExceptionType.BadRequestException_UnsupportedApiVersion);
    }
}
