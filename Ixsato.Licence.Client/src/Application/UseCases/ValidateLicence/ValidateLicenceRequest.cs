/*
 * Carries no data; the use case takes everything it needs from the session.
 */
using Ixsato.Licence.Client.Application.Contracts;

namespace Ixsato.Licence.Client.Application.UseCases.ValidateLicence
{
    public class ValidateLicenceRequest : IUseCaseRequest
    {
        
    }
}
