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

        /// <summary>
        /// The answer of a finished request; the result stays readable as RequestResult.
        /// </summary>
        public UpdateAccessibleLicenceTypesAnswer(RequestResult requestResult)
        {
            _requestResult = requestResult;
            SuccessfullyUpdate = requestResult.Success;
            Exception = requestResult.Exception;
        }

        private readonly RequestResult _requestResult;

        /// <summary>
        /// The result the answer was built from, or one made of its own values.
        /// </summary>
        public RequestResult RequestResult => _requestResult ?? new RequestResult(SuccessfullyUpdate, Exception);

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
