/*
 * Wraps a refresh answer of accessible licence types, with Success fixed to true and Message null.
 */
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Answers;

namespace Ixsato.Licence.Client.Application.UseCases.RefreshAccessibleLicenceTypes
{
    public class RefreshAccessibleLicenceTypesResponse : IUseCaseResponse
    {
        private readonly RefreshAccessibleLicenceTypesAnswer _answer;

        public bool Success => true;

        public string Message => null;

        /// <summary>
        /// The use case returns this response only when the refresh result succeeded; a failed
        /// result faults its task instead.
        /// </summary>
        public RefreshAccessibleLicenceTypesAnswer Answer => _answer;

        public RefreshAccessibleLicenceTypesResponse(RefreshAccessibleLicenceTypesAnswer answer)
        {
            _answer = answer;
        }
    }
}
