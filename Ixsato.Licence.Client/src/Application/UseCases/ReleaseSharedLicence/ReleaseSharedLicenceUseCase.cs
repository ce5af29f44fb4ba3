/*
 * Releases the shared licence through the session, with the borrowed licence dropped, after a
 * token check, and maps the result to a response. A failed result faults the returned task with
 * IxsatoException, whose context names the change origin and the token state read before the
 * request.
 */
using System.Threading.Tasks;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Answers;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.UseCases.ReleaseSharedLicence
{
    public class ReleaseSharedLicenceUseCase : IUseCase<ReleaseSharedLicenceRequest, ReleaseSharedLicenceResponse>
    {
        private readonly LicenceSession _session;

        public ReleaseSharedLicenceUseCase(LicenceSession session)
        {
            _session = session;
        }

        public Task<ReleaseSharedLicenceResponse> ExecuteAsync(ReleaseSharedLicenceRequest request)
        {
            Token token = _session.Token;
            // This is read before the request so that the error context reports the state the call
            // started with.
            TokenState tokenState = _session.TokenState;
            // If this check throws, the exception leaves ExecuteAsync directly instead of faulting
            // a task.
            _session.CheckTokenBeforeRequest();
            return _session.ReleaseSharedLicenceAsync(dropBorrowedLicence: true).ContinueWith((Task<RequestResult> task) =>
            {
                RequestResult result = task.Result;
                ReleaseBorrowedLicenceAnswer answer = new ReleaseBorrowedLicenceAnswer(result);
                ReleaseSharedLicenceResponse response = new ReleaseSharedLicenceResponse(answer);
                if (!result.Success)
                {
                    string context = string.Format("ReleaseSharedLicenceUseCase from {0} TokenState = {1}", request.ChangeOrigin, tokenState);
                    throw new IxsatoException(result.ErrorMessage, result.Exception, context);
                }

                return response;
            });
        }
    }
}
