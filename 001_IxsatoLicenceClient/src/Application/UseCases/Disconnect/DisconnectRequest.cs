using Ixsato.Licence.Client.Application.Contracts;

namespace Ixsato.Licence.Client.Application.UseCases.Disconnect
{
    /// <summary>
    /// Disconnecting needs no input, so the request has no members.
    /// </summary>
    public class DisconnectRequest : IUseCaseRequest
    {
    }
}
