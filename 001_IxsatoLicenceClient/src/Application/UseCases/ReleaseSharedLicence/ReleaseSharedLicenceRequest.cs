using Ixsato.Licence.Client.Application.Contracts;

namespace Ixsato.Licence.Client.Application.UseCases.ReleaseSharedLicence
{
    /// <summary>
    /// Releasing a shared licence takes no input; the session holds the borrowed licence.
    /// </summary>
    public class ReleaseSharedLicenceRequest : IUseCaseRequest
    {
        
    }
}
