using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.Client.Application.UseCases.ReleaseSharedLicence
{
    /// <summary>
    /// Releasing a shared licence takes only where the change came from; the session holds the
    /// borrowed licence.
    /// </summary>
    public class ReleaseSharedLicenceRequest : IUseCaseRequest
    {
        public ChangeOrigin ChangeOrigin { get; set; }
    }
}
