using Ixsato.Licence.Client.Application.Contracts;

namespace Ixsato.Licence.Client.Application.UseCases.Disconnect
{
    /// <summary>
    /// Tells whether the host's user asked for the disconnection; a disconnection the session makes
    /// to follow its stored state sets false.
    /// </summary>
    public class DisconnectRequest : IUseCaseRequest
    {
        public bool IsUserInitiated { get; set; } = true;
    }
}
