using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Answers;

namespace Ixsato.Licence.Client.Application.UseCases.UpdateLicence
{
    /// <summary>
    /// Wraps the server answer; Success is always true, and the outcome is in Answer.Status.
    /// </summary>
    public class UpdateLicenceResponse(UpdateLicenceAnswer answer) : IUseCaseResponse
    {
        private readonly UpdateLicenceAnswer _answer = answer;
        public bool Success => true;

        public string Message { get; }

        public UpdateLicenceAnswer Answer => _answer;

        /// <summary>
        /// A licence the update found and left for the caller to handle.
        /// </summary>
        public Domain.Models.Licence? Licence { get; init; }
    }
}
