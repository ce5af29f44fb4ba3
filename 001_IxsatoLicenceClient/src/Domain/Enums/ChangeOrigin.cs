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
    Other
}
