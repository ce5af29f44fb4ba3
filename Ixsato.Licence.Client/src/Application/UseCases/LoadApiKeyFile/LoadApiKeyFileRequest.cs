/*
 * Carries the path of the API key file that the loading use case reads.
 */
using Ixsato.Licence.Client.Application.Contracts;

namespace Ixsato.Licence.Client.Application.UseCases.LoadApiKeyFile
{
    public class LoadApiKeyFileRequest : IUseCaseRequest
    {
        public string FilePath { get; set; }
    }
}
