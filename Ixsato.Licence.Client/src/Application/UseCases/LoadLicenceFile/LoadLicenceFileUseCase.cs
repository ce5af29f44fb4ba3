using System.Linq;
using System.Threading.Tasks;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Shared;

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
                // Among the entries of this application (its id is the entry's licence id), an
                // active one (holding a licence) wins over inactive ones; with none the entry is
                // null.
                var entry = _session.LicenceFileParser.Parse(request.FilePath)
                    .OrderByDescending(e => e.Licence is { Length: > 0 } ? 1 : 0) // Prioritized active licences; please note that the licence file may contain more than one licence at a time
                    .FirstOrDefault(e => e.AppId == _session.AppId);
                // A null entry is still passed to the session, so loading a file with no valid
                // licence replaces the current details.
                _session.SetLicenceDetails(entry);
                var result = RequestResult.SuccessfulResult("Licence file loaded successfully.");
                // The result reports success even when entry is null.
                var answer = new LoadLicenceFileAnswer(result);
                var response = new LoadLicenceFileResponse(answer);
                return response;
            });
        }
    }
}
