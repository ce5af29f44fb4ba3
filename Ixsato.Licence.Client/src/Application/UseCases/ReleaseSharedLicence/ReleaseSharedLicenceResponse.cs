/*
 * Wraps the answer of releasing a borrowed licence for the caller. Success is fixed to true, so
 * the real outcome has to be read from Answer.
 */
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Answers;

namespace Ixsato.Licence.Client.Application.UseCases.ReleaseSharedLicence
{
    public class ReleaseSharedLicenceResponse(ReleaseBorrowedLicenceAnswer answer) : IUseCaseResponse
    {
        private readonly ReleaseBorrowedLicenceAnswer _answer = answer;
        public bool Success => true;

        public string Message { get; }

        public ReleaseBorrowedLicenceAnswer Answer => _answer;
    }
}
