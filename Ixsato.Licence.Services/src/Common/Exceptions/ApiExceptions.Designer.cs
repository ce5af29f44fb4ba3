namespace Ixsato.Licence.Services.Common.Exceptions {
    /// <summary>
    ///   Classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ApiExceptions {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ApiExceptions() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Ixsato.Licence.Services.Common.Exceptions.ApiExceptions", typeof(ApiExceptions).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Api Key Hardware Id is required.
        /// </summary>
        public static string BadRequestException_ApiKeyHardwareIdRequired {
            get {
                return ResourceManager.GetString("BadRequestException_ApiKeyHardwareIdRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Invalid argument.
        /// </summary>
        public static string BadRequestException_ArgumentInvalid {
            get {
                return ResourceManager.GetString("BadRequestException_ArgumentInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Argument &apos;{paramName}&apos; cannot be null..
        /// </summary>
        public static string BadRequestException_ArgumentNull {
            get {
                return ResourceManager.GetString("BadRequestException_ArgumentNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Borrowing licence impossible because the licence start date is incorrect..
        /// </summary>
        public static string BadRequestException_BorrowLicenceDate {
            get {
                return ResourceManager.GetString("BadRequestException_BorrowLicenceDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The shared licence has been successfully borrowed but an error has occurred during its return because the license grant has expired..
        /// </summary>
        public static string BadRequestException_BorrowSharedLicenceIsOutOrderExpiration {
            get {
                return ResourceManager.GetString("BadRequestException_BorrowSharedLicenceIsOutOrderExpiration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The shared licence has been successfully borrowed but an error has occurred during its return because the maximum number of uses has been reached..
        /// </summary>
        public static string BadRequestException_BorrowSharedLicenceIsOutTokenExpiration {
            get {
                return ResourceManager.GetString("BadRequestException_BorrowSharedLicenceIsOutTokenExpiration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à An error occurred while processing this request..
        /// </summary>
        public static string BadRequestException_Default {
            get {
                return ResourceManager.GetString("BadRequestException_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Invalid account..
        /// </summary>
        public static string BadRequestException_InvalidAccount {
            get {
                return ResourceManager.GetString("BadRequestException_InvalidAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Invalid API key..
        /// </summary>
        public static string BadRequestException_InvalidApiKey {
            get {
                return ResourceManager.GetString("BadRequestException_InvalidApiKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Email &apos;{email}&apos; is invalid..
        /// </summary>
        public static string BadRequestException_InvalidEmail {
            get {
                return ResourceManager.GetString("BadRequestException_InvalidEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Language code is invalid..
        /// </summary>
        public static string BadRequestException_InvalidLanguageCode {
            get {
                return ResourceManager.GetString("BadRequestException_InvalidLanguageCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Invalid licence..
        /// </summary>
        public static string BadRequestException_InvalidLicence {
            get {
                return ResourceManager.GetString("BadRequestException_InvalidLicence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The order has made with an incorrect date..
        /// </summary>
        public static string BadRequestException_InvalidOrderDate {
            get {
                return ResourceManager.GetString("BadRequestException_InvalidOrderDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Invalid password.
        /// </summary>
        public static string BadRequestException_InvalidPassword {
            get {
                return ResourceManager.GetString("BadRequestException_InvalidPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Invalid password. The password must be between 8 and 24 characters and contain a lowercase letter, an uppercase letter, a number and a special character..
        /// </summary>
        public static string BadRequestException_InvalidPasswordCondition {
            get {
                return ResourceManager.GetString("BadRequestException_InvalidPasswordCondition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche la chaîne localisée BadRequestException_InvalidRightAccess.
        /// </summary>
        public static string BadRequestException_InvalidRightAccess {
            get {
                return ResourceManager.GetString("BadRequestException_InvalidRightAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche la chaîne localisée BadRequestException_InvalidSubGroup.
        /// </summary>
        public static string BadRequestException_InvalidSubGroup {
            get {
                return ResourceManager.GetString("BadRequestException_InvalidSubGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The package and application link is already invalidated..
        /// </summary>
        public static string BadRequestException_PackageApplicationLinkAlreadyExist {
            get {
                return ResourceManager.GetString("BadRequestException_PackageApplicationLinkAlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The selected package does not accept the type of licences &apos;{LicenceType}&apos;.
        /// </summary>
        public static string BadRequestException_PackageNotAcceptLicenceType {
            get {
                return ResourceManager.GetString("BadRequestException_PackageNotAcceptLicenceType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The subgroup already exists..
        /// </summary>
        public static string BadRequestException_SubGroupAlreadyExist {
            get {
                return ResourceManager.GetString("BadRequestException_SubGroupAlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The subuser already exists..
        /// </summary>
        public static string BadRequestException_SubUserAlreadyExist {
            get {
                return ResourceManager.GetString("BadRequestException_SubUserAlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche la chaîne localisée BadRequestException_UnsupportedApiVersion.
        /// </summary>
        public static string BadRequestException_UnsupportedApiVersion {
            get {
                return ResourceManager.GetString("BadRequestException_UnsupportedApiVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You have accepted the use of your contact information, you must re-accept our user license agreement..
        /// </summary>
        public static string BadRequestException_userAgreement_GDPR_NotAccepted {
            get {
                return ResourceManager.GetString("BadRequestException_userAgreement_GDPR_NotAccepted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The user already exists.
        /// </summary>
        public static string BadRequestException_UserAlreadyExist {
            get {
                return ResourceManager.GetString("BadRequestException_UserAlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à An error occurred while processing this request..
        /// </summary>
        public static string InternalServerErrorException_Default {
            get {
                return ResourceManager.GetString("InternalServerErrorException_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Method &apos;{methodName}&apos; ({controllerName}) has encountered an error..
        /// </summary>
        public static string InternalServerErrorException_MethodError {
            get {
                return ResourceManager.GetString("InternalServerErrorException_MethodError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Expired link..
        /// </summary>
        public static string NotFoundException_ActionExpired {
            get {
                return ResourceManager.GetString("NotFoundException_ActionExpired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à There have been a problem with the API. Please contact the support..
        /// </summary>
        public static string NotFoundException_Default {
            get {
                return ResourceManager.GetString("NotFoundException_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à API key name &lt;{apiKeyName}&gt; not exists.
        /// </summary>
        public static string NotFoundException_InvalidApiKeyName {
            get {
                return ResourceManager.GetString("NotFoundException_InvalidApiKeyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Application ID not recognized..
        /// </summary>
        public static string NotFoundException_InvalidApplicationId {
            get {
                return ResourceManager.GetString("NotFoundException_InvalidApplicationId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Group ID not recognized..
        /// </summary>
        public static string NotFoundException_InvalidGroupId {
            get {
                return ResourceManager.GetString("NotFoundException_InvalidGroupId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hardware ID not recognized..
        /// </summary>
        public static string NotFoundException_InvalidHardwareId {
            get {
                return ResourceManager.GetString("NotFoundException_InvalidHardwareId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Order ID not recognized..
        /// </summary>
        public static string NotFoundException_InvalidOrderId {
            get {
                return ResourceManager.GetString("NotFoundException_InvalidOrderId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Organization ID not recognized..
        /// </summary>
        public static string NotFoundException_InvalidOrganizationId {
            get {
                return ResourceManager.GetString("NotFoundException_InvalidOrganizationId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Package ID not recognized..
        /// </summary>
        public static string NotFoundException_InvalidPackageId {
            get {
                return ResourceManager.GetString("NotFoundException_InvalidPackageId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User ID not recognized..
        /// </summary>
        public static string NotFoundException_InvalidUserId {
            get {
                return ResourceManager.GetString("NotFoundException_InvalidUserId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à This licence has expired..
        /// </summary>
        public static string NotFoundException_LicenceExpired {
            get {
                return ResourceManager.GetString("NotFoundException_LicenceExpired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sorry, you do not have an active licence..
        /// </summary>
        public static string NotFoundException_NoLicence {
            get {
                return ResourceManager.GetString("NotFoundException_NoLicence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The package and application link is not known. The combination returns no match..
        /// </summary>
        public static string NotFoundException_PackageApplicationLink {
            get {
                return ResourceManager.GetString("NotFoundException_PackageApplicationLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No licence available..
        /// </summary>
        public static string UnauthorizedException_AllLicenceAreUsed {
            get {
                return ResourceManager.GetString("UnauthorizedException_AllLicenceAreUsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Login error..
        /// </summary>
        public static string UnauthorizedException_CredentialsError {
            get {
                return ResourceManager.GetString("UnauthorizedException_CredentialsError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à There have been a problem with the API. Please contact the support..
        /// </summary>
        public static string UnauthorizedException_Default {
            get {
                return ResourceManager.GetString("UnauthorizedException_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The limit value has been reached..
        /// </summary>
        public static string UnauthorizedException_DeviceLimit {
            get {
                return ResourceManager.GetString("UnauthorizedException_DeviceLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You cannot create modifying an application not installed locally..
        /// </summary>
        public static string UnauthorizedException_InvalidConnectionType {
            get {
                return ResourceManager.GetString("UnauthorizedException_InvalidConnectionType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You cannot create/update a user higher than your role..
        /// </summary>
        public static string UnauthorizedException_InvalidTargetUserRole {
            get {
                return ResourceManager.GetString("UnauthorizedException_InvalidTargetUserRole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The same order already exists..
        /// </summary>
        public static string UnauthorizedException_OrderLimitLicence {
            get {
                return ResourceManager.GetString("UnauthorizedException_OrderLimitLicence", resourceCulture);
            }
        }
    }
}
