namespace Ixsato.Licence.Client.Domain.Protocol;

/// <summary>
/// Whether the licence server takes this client's protocol version.
/// </summary>
public class ServerProtocolVersionAnswer(bool protocolVersionVerificationSuccess)
{
    public bool ProtocolVersionVerificationSuccess { get; } = protocolVersionVerificationSuccess;
}
