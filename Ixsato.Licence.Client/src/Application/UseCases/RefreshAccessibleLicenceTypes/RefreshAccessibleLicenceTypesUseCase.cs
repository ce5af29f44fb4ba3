using System.Threading.Tasks;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Answers;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.UseCases.RefreshAccessibleLicenceTypes
{
    public class RefreshAccessibleLicenceTypesUseCase : IUseCase<RefreshAccessibleLicenceTypesRequest, RefreshAccessibleLicenceTypesResponse>
    {
        private readonly LicenceSession _session;

        public RefreshAccessibleLicenceTypesUseCase(LicenceSession session)
        {
            _session = session;
        }

        public Task<RefreshAccessibleLicenceTypesResponse> ExecuteAsync(RefreshAccessibleLicenceTypesRequest request)
        {
            // The state is captured up front so the error context shows it as it was before the
            // refresh.
            var token = _session.Token;
            var tokenState = _session.TokenState;
            // The check is handed to the session rather than run here, so the session decides
            // whether and when it runs.
            var check = () =>
            {
                _session.CheckTokenBeforeRefresh(request.ChangeOrigin);
            };

            return _session.RefreshAccessibleLicenceTypesAsync(request.ChangeOrigin, check).ContinueWith(task =>
            {
                var result = task.Result;

                var answer = new RefreshAccessibleLicenceTypesAnswer(result);
                var response = new RefreshAccessibleLicenceTypesResponse(answer);

                // A bad request throws inside the continuation, so the returned task faults with
                // IxsatoException rather than completing with a failed response.
                if (!result.Success)
                {
                    var context =
                        $"RefreshAccessibleLicenceTypesUseCase from {request.ChangeOrigin} TokenState = {tokenState}";
                    throw new IxsatoException(result.ErrorMessage, result.Exception, context);
                }

                return response;
            });
        }
    }
}
