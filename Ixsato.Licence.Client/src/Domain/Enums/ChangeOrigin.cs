namespace Ixsato.Licence.Client.Domain.Enums;

/// <summary>
/// Origin of the change of the token or licence.
/// </summary>
public enum ChangeOrigin
{
    /// <summary>
    /// Initialization of the application. <br/>
    /// TokenChangedHandler, LicenceChangedHandler.
    /// </summary>
    Initialize,
    
    /// <summary>
    /// Change made by the client code. <br/>
    /// Connection, VerifConnection, UpdateLicence, Disconnection. <br/>
    /// BorrowShareLicence, ReleaseBorrowedShareLicence. <br/>
    /// UpdateAccessibleLicenceTypes, UpdateLicence.<br/>
    /// TokenChangedHandler, LicenceChangedHandler.
    /// </summary>
    User,
    
    /// <summary>
    /// Change made by the environment and observed by the client code. <br/>
    /// Update cycle, LicenceFileChangedHandler.
    /// </summary>
    Internal,
    
    /// <summary>
    /// Change made by the user on the storage file.<br/>
    /// TokenFileChangedHandler.
    /// </summary>
    File,
    
    /// <summary>
    /// The origin is not visible.
    /// </summary>
    Other,

    /// <summary>
    /// Change made through the API key or its file.
    /// </summary>
    ApiKey,

    /// <summary>
    /// Sign-in with an API key.
    /// </summary>
    ApiAuthentication,

    /// <summary>
    /// Sign-in with login and password.
    /// </summary>
    Credentials,

    /// <summary>
    /// Disconnection asked for by the user.
    /// </summary>
    UserInitiatedLogout,

    /// <summary>
    /// Disconnection that brings the session in line with the stored state.
    /// </summary>
    InternalStateSync,

    /// <summary>
    /// Call made by the host's code without a given origin.
    /// </summary>
    Code,

    /// <summary>
    /// Update that follows a connection.
    /// </summary>
    Connection,

    /// <summary>
    /// Change made by the licence manager itself (borrow and release of a shared licence).
    /// </summary>
    Application
}
