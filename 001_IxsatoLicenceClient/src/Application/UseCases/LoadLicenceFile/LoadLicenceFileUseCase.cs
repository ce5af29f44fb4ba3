using System.Linq;
using System.Threading.Tasks;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Answers;

namespace Ixsato.Licence.Client.Application.UseCases.LoadLicenceFile
{
    public class LoadLicenceFileUseCase : IUseCase<LoadLicenceFileRequest, LoadLicenceFileResponse>
    {
        private readonly LicenceSession _session;

        public LoadLicenceFileUseCase(LicenceSession session)
        {
            _session = session;
        }

        public Task<LoadLicenceFileResponse> ExecuteAsync(LoadLicenceFileRequest request)
        {
            return Task.Run(() =>
            {
                // Among entries with a valid licence id, an active one wins over inactive ones; if
                // none is valid the entry is null.
                var entry = LicenceFileHandler.ReadFile(request.FilePath)
                    .OrderByDescending(e => e.IsActive ? 1 : 0) // Prioritized active licences; please note that the licence file may contain more than one licence at a time
                    .FirstOrDefault(e => LicenceIdValidator.IsValidLicenceId(e.LicenceId));
                // A null entry is still passed to the session, so loading a file with no valid
                // licence replaces the current details.
                _session.SetLicenceDetails(entry);
                var result = RequestResult.SuccessfulResult("Licence file loaded successfully.");
                // The result reports success even when entry is null; the null-propagating reads
                // then give null for every field.
                var answer = new LoadLicenceFileAnswer(entry?.LicenceKey, entry?.IsActive, result, entry?.LicenceId, entry?.ApiKey, entry?.StoredLicenceType);
                var response = new LoadLicenceFileResponse(answer);
                return response;
            });
        }
    }
}
