namespace Ixsato.Licence.Client.Domain.Protocol;

/// <summary>
/// Whether the licence server bound a licence of an order to this machine.
/// </summary>
public enum EntitleForLicence
{
    EO_Entitlable,
    EO_NotEntitlable
}
