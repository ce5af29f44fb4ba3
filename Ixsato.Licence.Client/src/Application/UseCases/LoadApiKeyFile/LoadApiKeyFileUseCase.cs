using System.Threading.Tasks;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Exceptions;

namespace Ixsato.Licence.Client.Application.UseCases.LoadApiKeyFile
{
    /// <summary>
    /// Loads the API Key from a text file and stores it in <see cref="LicenceSession"/>
    /// </summary>
    public class LoadApiKeyFileUseCase : IUseCase<LoadApiKeyFileRequest, LoadApiKeyFileResponse>
    {
        private readonly LicenceSession _session;

        public LoadApiKeyFileUseCase(LicenceSession session)
        {
            _session = session;
        }

        public Task<LoadApiKeyFileResponse> ExecuteAsync(LoadApiKeyFileRequest request)
        {
            // Only IxsatoException is logged; it is rethrown so the task still faults, and other
            // exceptions fault it without logging.
            return Task<LoadApiKeyFileResponse>.Run(delegate
            {
                try
                {
                    ApiKeyFileHandler.ReadFile(request.FilePath, _session);
                    return new LoadApiKeyFileResponse(success: true);
                }
                catch (IxsatoException value)
                {
                    _session.Logger.Error(value.Message, value, value.Context);
                    throw;
                }
            });
        }
    }
}
