/*
 * Carries the change origin that the refresh passes to the session and to its token check.
 */
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.Client.Application.UseCases.RefreshAccessibleLicenceTypes
{
    public class RefreshAccessibleLicenceTypesRequest : IUseCaseRequest
    {
        public ChangeOrigin ChangeOrigin { get; set; }
    }
}
