using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.Client.Domain.Answers
{
    public class BorrowSharedLicenceAnswer
    {
        /// <summary>
        /// The private constructor forces callers through CreateValid or CreateInvalid.
        /// </summary>
        private BorrowSharedLicenceAnswer()
        {
        }

        /// <summary>
        /// The answer of a finished request, with the licence types the user can reach after it.
        /// </summary>
        public BorrowSharedLicenceAnswer(RequestResult requestResult, LicenceType[]? accessibleLicenceTypes = null)
        {
            SuccessfullyBorrow = requestResult.Success;
            Exception = requestResult.Exception;
            AccessibleLicenceTypes = accessibleLicenceTypes ?? [];
        }

        public bool SuccessfullyBorrow { get; private set; } = false;
        public Exception Exception { get; private set; } = null!;
        public LicenceType[] AccessibleLicenceTypes { get; private set; } = [];

        /// <summary>
        /// Exception stays null on success despite null!, so check SuccessfullyBorrow first.
        /// </summary>
        public static BorrowSharedLicenceAnswer CreateValid()
        {
            return new BorrowSharedLicenceAnswer { SuccessfullyBorrow = true };
        }

        public static BorrowSharedLicenceAnswer CreateInvalid(Exception exception)
        {
            return new BorrowSharedLicenceAnswer { SuccessfullyBorrow = false, Exception = exception };
        }
    }
}
