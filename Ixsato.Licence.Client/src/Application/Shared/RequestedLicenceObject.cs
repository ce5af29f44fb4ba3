namespace Ixsato.Licence.Client.Domain.Protocol;

/// <summary>
/// What a licence update asks the server for: the cached licence, or the licence of the user's
/// order.
/// </summary>
public enum RequestedLicenceObject
{
    NoObject,
    EntitlementOrder
}
