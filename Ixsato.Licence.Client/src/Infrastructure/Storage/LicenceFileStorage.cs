/*
 * Adapts the shared LicenceFile to the ILicenceStorage port: the constructor resolves the path,
 * and the user id, buffer, saving and watching all pass through to that single LicenceFile, whose
 * Changed event is raised again here.
 */
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Common.Licence;

namespace Ixsato.Licence.Client.Infrastructure.Storage;

/// <summary>
/// Keeps the licence in Ixsato.Licence.Common's licence file:
/// LicenceManager.GetLicenceFilePath(appId), or the file of that name under fileRoot when one is set.
/// </summary>
public class LicenceFileStorage : ILicenceStorage
{
    private readonly LicenceFile _licenceFile;

    public LicenceFileStorage(int appId, string? fileRoot)
    {
        var filePath = Path.Combine(LicenceManager.GetDataDirectoryPath(fileRoot), Path.GetFileName(LicenceManager.GetLicenceFilePath(appId)));

        _licenceFile = new LicenceFile(filePath, new object());
        // The sender and arguments are dropped so subscribers get a plain Action, and nothing
        // fires while none is subscribed.
        _licenceFile.Changed += (_, _) => Changed?.Invoke();
    }

    public string UserId
    {
        // The ! only silences the compiler, so a null the file holds still reaches the caller.
        get => _licenceFile.UserId!;
        set => _licenceFile.UserId = value;
    }

    public byte[] LicenceBuffer
    {
        get => _licenceFile.LicenceBuffer!;
        set => _licenceFile.LicenceBuffer = value;
    }

    public void Save() => _licenceFile.Save();

    public void StartFileWatcher() => _licenceFile.StartFileWatcher();

    public void StopFileWatcher() => _licenceFile.StopFileWatcher();

    public event Action? Changed;
}
