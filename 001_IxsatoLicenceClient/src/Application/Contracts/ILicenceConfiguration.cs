namespace Ixsato.Licence.Client.Application.Contracts;

/// <summary>
/// Application settings the licence manager reads, such as the app id sent with licence requests
/// and the shop link and text it passes on.
/// </summary>
public interface ILicenceConfiguration
{
    int AppId { get; }
    
    string ShopURL { get; }

    string ShopText { get; }

    string LicensedItem { get; }
}
