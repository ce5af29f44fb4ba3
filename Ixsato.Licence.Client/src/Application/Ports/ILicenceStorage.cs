namespace Ixsato.Licence.Client.Application.Ports;

/// <summary>
/// Storage of the licence
/// </summary>
public interface ILicenceStorage
{
    // variable
    string UserId { get; set; }
    /// <summary>
    /// Raw licence bytes; set them, then call Save to persist.
    /// </summary>
    byte[] LicenceBuffer { get; set; }
    
    // methods
    void Save();
    
    // Action
    void StartFileWatcher();
    
    void StopFileWatcher();
    
    // events
    event Action Changed;
}
