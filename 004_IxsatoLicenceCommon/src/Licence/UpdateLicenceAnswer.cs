using System;

namespace Ixsato.Licence.Common.Licence
{
    public class UpdateLicenceAnswer
    {
        public bool SuccessfullyUpdated { get; private set; }
        
        public Exception Exception { get; private set; }

        internal UpdateLicenceAnswer()
        {
        }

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
