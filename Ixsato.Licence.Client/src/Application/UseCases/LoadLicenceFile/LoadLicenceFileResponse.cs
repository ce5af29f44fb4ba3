using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Answers;

namespace Ixsato.Licence.Client.Application.UseCases.LoadLicenceFile
{
    /// <summary>
    /// Success is always true; the outcome of the load lives in the answer.
    /// </summary>
    public class LoadLicenceFileResponse : IUseCaseResponse
    {
        private readonly LoadLicenceFileAnswer _answer;

        public bool Success  => true;

        public string Message => null;

        public LoadLicenceFileAnswer Answer => _answer;

        public LoadLicenceFileResponse(LoadLicenceFileAnswer answer)
        {
            _answer = answer;

        }
    }
}
