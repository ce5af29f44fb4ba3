using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.Client.Domain.Protocol;

/// <summary>
/// What the product asks of a licence: its licence type.
/// </summary>
public class ProductFeatureSet(LicenceType requestedType)
{
    public LicenceType RequestedType { get; } = requestedType;

    /// <summary>
    /// Positive when the licence grants the requested type, else zero.
    /// </summary>
    public int CompareTo(Models.Licence licence)
    {
        return ((int)(RequestedType & licence.Type)).CompareTo(0);
    }
}
