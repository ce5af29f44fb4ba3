using System;

namespace Ixsato.Licence.Common.Licence
{
    public class UpdateAccessibleLicenceTypesAnswer
    {
        public bool SuccessfullyUpdate { get; private set; }
        
        public Exception Exception { get; private set; }


        private UpdateAccessibleLicenceTypesAnswer()
        {
        }

        public static UpdateAccessibleLicenceTypesAnswer CreateValid()
        {
            return new UpdateAccessibleLicenceTypesAnswer
            {
                SuccessfullyUpdate = true
            };
        }

        public static UpdateAccessibleLicenceTypesAnswer CreateInvalid(Exception exception)
        {
            return new UpdateAccessibleLicenceTypesAnswer
            {
                SuccessfullyUpdate = false,
                Exception = exception
            };
        }
    }
}
