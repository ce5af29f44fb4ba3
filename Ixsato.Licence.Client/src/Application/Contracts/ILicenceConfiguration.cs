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

    /// <summary>
    /// Folder of the data files (token, licence, API key, migration settings). Null or empty means
    /// the library's own folder, where the token file is also watched.
    /// </summary>
    string? FileRoot { get; }

    /// <summary>
    /// Client id of the application at the sign-in service (Auth0).
    /// </summary>
    string ClientId { get; }

    /// <summary>
    /// Domain of the sign-in service (Auth0).
    /// </summary>
    string Domain { get; }

    /// <summary>
    /// Audience asked for at the sign-in service (Auth0).
    /// </summary>
    string Audience { get; }
}
