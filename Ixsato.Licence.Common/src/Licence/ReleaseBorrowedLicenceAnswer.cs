/*
 * Reports whether releasing a borrowed licence succeeded, with the exception on failure. It is
 * built from a RequestResult, copying its success flag and exception, or through CreateValid and
 * CreateInvalid; its values cannot change after creation.
 */
using System;

namespace Ixsato.Licence.Common.Licence
{
    public class ReleaseBorrowedLicenceAnswer
    {
        public bool SuccessfullyRelease { get; private set; }
        
        public Exception Exception { get; private set; }

        internal ReleaseBorrowedLicenceAnswer()
        {
        }

        public ReleaseBorrowedLicenceAnswer(RequestResult requestResult)
        {
            SuccessfullyRelease = requestResult.Success;
            Exception = requestResult.Exception;
        }

        /// <summary>
        /// Exception is left null on success.
        /// </summary>
        public static ReleaseBorrowedLicenceAnswer CreateValid()
        {
            return new ReleaseBorrowedLicenceAnswer
            {
                SuccessfullyRelease = true
            };
        }

        public static ReleaseBorrowedLicenceAnswer CreateInvalid(Exception exception)
        {
            return new ReleaseBorrowedLicenceAnswer
            {
                SuccessfullyRelease = false,
                Exception = exception
            };
        }
    }
}
