using System;

namespace Ixsato.Licence.Common.Licence
{
    public class UpdateLicenceAnswer
    {
        public bool SuccessfullyUpdated { get; private set; }
        
        public Exception Exception { get; private set; }

        public UpdateLicenceAnswer()
        {
        }

        /// <summary>
        /// Status values of a licence update, as the licence server and the update give them.
        /// </summary>
        public const string Success = "Success";
        public const string Failure = "Failure";
        public const string UserNotFound = "UserNotFound";
        public const string WorkstationNotFound = "WorkstationNotFound";
        public const string NoLicenceInStock = "NoLicenceInStock";
        public const string InsufficientLicenceType = "InsufficientLicenceType";
        public const string LicenceModeDisabled = "LicenceModeDisabled";
        public const string NoOrderInEntitlement = "NoOrderInEntitlement";
        public const string OrderNotDefinedInEntitlement = "OrderNotDefinedInEntitlement";
        public const string HardwareIdsDisabled = "HardwareIdsDisabled";
        public const string NextStockAueWrongFormat = "NextStockAueWrongFormat";
        public const string NextStockAueMultipleIntervals = "NextStockAueMultipleIntervals";
        public const string NextStockAueOutdated = "NextStockAueOutdated";

        private string _status;

        /// <summary>
        /// One of the status values above. Setting it sets SuccessfullyUpdated to whether it is
        /// Success; an answer made by CreateValid or CreateInvalid reads as Success or Failure.
        /// </summary>
        public string Status
        {
            get { return _status ?? (SuccessfullyUpdated ? Success : Failure); }
            set
            {
                _status = value;
                SuccessfullyUpdated = value == Success;
            }
        }

        public string Message { get; set; }

        public static UpdateLicenceAnswer CreateValid()
        {
            return new UpdateLicenceAnswer
            {
                SuccessfullyUpdated = true
            };
        }

        public static UpdateLicenceAnswer CreateInvalid(Exception exception)
        {
            return new UpdateLicenceAnswer
            {
                SuccessfullyUpdated = false,
                Exception = exception
            };
        }
    }
}
