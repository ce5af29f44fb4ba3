using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Answers;

namespace Ixsato.Licence.Client.Application.UseCases.BorrowSharedLicence
{
    /// <summary>
    /// Wraps the borrow answer; Success is always true. Status tells the outcome as
    /// BorrowLicenceAnswer names it, and Error why it failed.
    /// </summary>
    public class BorrowSharedLicenceResponse(BorrowSharedLicenceAnswer answer, string status, Exception? error = null) : IUseCaseResponse
    {
        public bool Success => true;

        public string? Message => Error?.Message;

        public BorrowSharedLicenceAnswer Answer { get; } = answer;

        public string Status { get; } = status;

        public Exception? Error { get; } = error;

        /// <summary>
        /// Shared licences free and in all, counted when none is free.
        /// </summary>
        public int AvailableLicences { get; init; }

        public int AllLicences { get; init; }
    }
}
