/*
 * Result of borrowing a shared licence, built only through CreateValid or CreateInvalid because
 * the constructor is private; a valid answer leaves Exception null despite its non-null
 * declaration, so check SuccessfullyBorrow first.
 */
namespace Ixsato.Licence.Client.Domain.Answers
{
    public class BorrowSharedLicenceAnswer
    {
        private BorrowSharedLicenceAnswer()
        {
        }

        public bool SuccessfullyBorrow { get; private set; } = false;
        public Exception Exception { get; private set; } = null!;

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
