namespace Ixsato.Licence.Client.Application.UseCases.BorrowSharedLicence
{
    /// <summary>
    /// Outcomes of a borrow (BorrowSharedLicenceResponse.Status). Those a licence update also knows
    /// have the update's values, so an update can take them as its status.
    /// </summary>
    public static class BorrowLicenceAnswer
    {
        public const string Success = UpdateLicenceAnswer.Success;
        public const string NoAvailableSharedLicence = UpdateLicenceAnswer.NoLicenceInStock;
        public const string InsufficientLicenceType = UpdateLicenceAnswer.InsufficientLicenceType;
        public const string LicenceModeDisabled = UpdateLicenceAnswer.LicenceModeDisabled;
        public const string SessionAlreadyHasBorrowedLicence = "SessionAlreadyHasBorrowedLicence";
        public const string NotExisting = "NotExisting";
        public const string LicenceBorrowingWorkstationNotVerified = "LicenceBorrowingWorkstationNotVerified";
    }
}
