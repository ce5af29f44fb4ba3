using Ixsato.Licence.Client.Domain.Answers;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Events;

namespace Ixsato.Licence.Client.Application.Contracts;

/// <summary>
/// Interface defining a token and licence manager.
/// Such as a local storage of a token and licence.
/// After connection, licence validation, scheduled updates of licence and notification on token and licence modification.
/// </summary>
public interface ILicenceManager
{
    // Value on Token

    /// <summary>
    /// Login associated with the token. Null if no token.
    /// </summary>
    string Login { get; }

    /// <summary>
    /// Expiration date of the token. MinValue if no token.
    /// </summary>
    DateTime TokenExpirationDate { get; }

    /// <summary>
    /// State of token (connected, disconnected).
    /// </summary>
    TokenState TokenState { get; }
    
    /// <summary>
    /// Type of token (none, web, standalone).
    /// </summary>
    TokenType TokenType { get; }

    /// <summary>
    /// Accessible licences on the token. Empty if no token.
    /// </summary>
    LicenceType[] AccessibleLicenceTypes { get; }

    // Value on licence

    /// <summary>
    /// Type of the loaded licence. None if no licence.
    /// </summary>
    LicenceType LicenceType { get; }

    /// <summary>
    /// True if the licence type is borrow share licence
    /// </summary>
    bool IsBorrowShareLicence { get; }

    /// <summary>
    /// True if the licence type is share or stand alone with KEY:Type:Trial in the licence file
    /// </summary>
    bool IsTrialLicence { get; }

    /// <summary>
    /// True if the licence type is stand alone (no type, single, share).
    /// </summary>
    bool IsStandAloneToken { get; }

    /// <summary>
    /// True if the licence type is web (borrow share, trial, single, floating).
    /// </summary>
    bool IsWebToken { get; }

    /// <summary>
    /// True if the state of the token is connected.
    /// </summary>
    bool IsValidToken { get; }

    /// <summary>
    /// Expiration date of the loaded licence. MinValue if no licence.
    /// </summary>
    DateTime LicenceExpirationDate { get; }

    /// <summary>
    /// Expiration date of the loaded licence as the licence itself holds it, next to
    /// LicenceExpirationDate, which is documented as MinValue when there is no licence.
    /// </summary>
    DateTime TrueLicenceExpirationDate { get; }

    /// <summary>
    /// State of the loaded licence (valid, invalid - expired, invalid - hardware id, invalid - no licence or licence malformed).
    /// </summary>
    LicenceState LicenceState { get; }

    /// <summary>
    /// Hardware id of the local hardware.
    /// </summary>
    public string LicenceHardwareId { get; }

    /// <summary>
    /// ShopURL from licence configuration (ILicenceConfiguration)
    /// </summary>
    string ShopURL { get; }

    /// <summary>
    /// ShopText from licence configuration (ILicenceConfiguration)
    /// </summary>
    string ShopText { get; }

    /// <summary>
    /// Feature code on licence. 0 means no valid licence but this is a valid value.
    /// </summary>
    int FeatureCode { get; }

    // Use cases
    
    /// <summary>
    /// Create a licence account
    /// </summary>
    /// <param name="email">User email</param>
    Task<CreateAccountAnswer> CreateAccountAsync(string email);
    
    /// <summary>
    /// Connection to api key and updates. Stores token.
    /// </summary>
    /// <param name="apikey">Api key</param>
    Task<ConnectionAnswer> ConnectionAsync(string apikey);
    
    /// <summary>
    /// Connection to api key and updates with parameters. Stores token.
    /// </summary>
    /// <param name="apikey">Api key</param>
    /// <param name="updateAccessibleLicenceTypes">true to request accessible licence after connection.</param>
    /// <param name="updateLicence">true to request the licence if the updated flag is true</param>
    Task<ConnectionAnswer> ConnectionAsync(string apikey, bool updateAccessibleLicenceTypes, bool updateLicence);

    /// <summary>
    /// Connection to a login and password and updates. Stores token.
    /// </summary>
    /// <param name="login">User email</param>
    /// <param name="password">Password</param>
    Task<ConnectionAnswer> ConnectionAsync(string login, string password);

    /// <summary>
    /// Connection to a login and password and updates with parameters. Stores token.
    /// </summary>
    /// <param name="login">User email</param>
    /// <param name="password">Password</param>
    /// <param name="updateAccessibleLicenceTypes">true to request accessible licence after connection.</param>
    /// <param name="updateLicence">true to request the licence if the updated flag is true</param>
    Task<ConnectionAnswer> ConnectionAsync(string login, string password, bool updateAccessibleLicenceTypes, bool updateLicence);
    
    /// <summary>
    /// Verification of the connection. Updates the connection state if disconnected.
    /// </summary>
    Task<ConnectionAnswer> VerifConnectionAsync();

    /// <summary>
    /// Verification of the connection with origin and parameters. Updates the connection state if disconnected.
    /// </summary>
    /// <param name="changeOrigin">The origin of the change.</param>
    /// <param name="updateAccessibleLicenceTypes">true to request accessible licence after connection.</param>
    /// <param name="updateLicence">true to request the licence if the updated flag is true</param>
    Task<ConnectionAnswer> VerifConnectionAsync(ChangeOrigin changeOrigin, bool updateAccessibleLicenceTypes, bool updateLicence);

    /// <summary>
    /// Disconnection.
    /// </summary>
    Task<DisconnectionAnswer> DisconnectAsync();

    /// <summary>
    /// Updates accessible licence types.
    /// </summary>
    Task<RefreshAccessibleLicenceTypesAnswer> UpdateAccessibleLicenceTypesAsync();

    /// <summary>
    /// Updates accessible licence types with origin.
    /// </summary>
    /// <param name="changeOrigin">The origin of the change.</param>
    /// <param name="updateLicence">true to request the licence if the updated flag is true</param>
    Task<RefreshAccessibleLicenceTypesAnswer> UpdateAccessibleLicenceTypesAsync(ChangeOrigin changeOrigin, bool updateLicence);

    /// <summary>
    /// Borrow a share licence to the server with an expiration date.
    /// </summary>
    /// <param name="expirationDateborrowShareLicence">Expiration date of the borrow.</param>
    Task<BorrowSharedLicenceAnswer> BorrowShareLicenceAsync(DateTime expirationDateborrowShareLicence);

    /// <summary>
    /// Release the borrow on the server.
    /// </summary>
    Task<ReleaseBorrowedLicenceAnswer> ReleaseBorrowShareLicenceAsync();

    /// <summary>
    /// Updates the licence.
    /// </summary>
    Task<UpdateLicenceAnswer> UpdateLicenceAsync();

    /// <summary>
    /// Updates the licence with an origin.
    /// </summary>
    /// <param name="changeOrigin">The origin of the change.</param>
    Task<UpdateLicenceAnswer> UpdateLicenceAsync(ChangeOrigin changeOrigin);

    /// <summary>
    /// Loads a standalone file to the licence manager.
    /// </summary>
    /// <param name="filePath">Path of the file to load</param>
    Task<LoadLicenceFileAnswer> LoadLicenceFileAsync(string filePath);
    
    /// <summary>
    /// Loads an api key file to the licence manager and connects with it.
    /// </summary>
    /// <param name="filePath">Path of the file to load</param>
    Task<RequestResult> LoadApiKeyFileAsync(string filePath);

    /// <summary>
    /// Throws an exception if the licence is invalid or not loaded.
    /// </summary>
    void ThrowIfInvalidLicence();
    
    /// <summary>
    /// Throws an exception if the token is disconnected (there is no connection). 
    /// </summary>
    void CheckConnection();
    
    /// <summary>
    /// Authenticates the user with the specified API key.
    /// </summary>
    /// <param name="apiKey">The API key to use for authentication.</param>
    Task AuthenticateWithApiKeyAsync(string apiKey);

    /// <summary>
    /// Authenticates the user with the API key stored in the file.
    /// </summary>
    Task AuthenticateWithApiKeyAsync();
    
    /// <summary>
    /// Get the custom field value of the licence
    /// </summary>
    /// <param name="customFieldName"></param>
    /// <param name="value"></param>
    /// <returns>false if the key doesn't exist or there is no valid licence loaded</returns>
    bool TryGetCustomField(string customFieldName, out string value);

    /// <summary>
    /// True if the user is routed to ten-duke.
    /// </summary>
    bool IsTenDukeRoutedUser(string email);

    /// <summary>
    /// Event of connection.
    /// </summary>
    event EventHandler<ConnectionEventArgs> ConnectionEvent;

    /// <summary>
    /// Event of disconnection.
    /// </summary>
    event EventHandler<DisconnectionEventArgs> DisconnectionEvent;

    /// <summary>
    /// Event of change in accessible licence types.
    /// </summary>
    event EventHandler<AccessibleLicenceTypesEventArgs> AccessibleLicenceTypesChanged;

    /// <summary>
    /// Event of change in token.
    /// </summary>
    event EventHandler<TokenChangedEventArgs> TokenChanged;

    /// <summary>
    /// Event of change in licence.
    /// </summary>
    event EventHandler<LicenceChangedEventArgs> LicenceChanged;
}
