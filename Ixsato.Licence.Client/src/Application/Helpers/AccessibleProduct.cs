using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.Client.Application.Helpers;

/// <summary>
/// A licence type the user can reach, with the name shown for it.
/// </summary>
public class AccessibleProduct
{
    private readonly LicenceType _licenceType;

    public AccessibleProduct(LicenceType licenceType)
    {
        _licenceType = licenceType;
    }

    /// <summary>
    /// Display name of the type; a combination of types reads as their names joined.
    /// </summary>
    public string Name => _licenceType switch
    {
        LicenceType.None => "No licence",
        LicenceType.Single => "Single licence",
        LicenceType.Share => "Shared licence",
        LicenceType.StandAlone => "Stand-alone licence",
        LicenceType.Trial => "Trial licence",
        _ => _licenceType.ToString()
    };
}
