using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Common.Licence;

namespace Ixsato.Licence.Client.Infrastructure.Storage;

/// <summary>
/// Reads the API key from Ixsato.Licence.Common's API key file: LicenceManager.ApiKeyFilePath, or
/// ApiKey.key under fileRoot when one is set.
/// </summary>
public class LicenceFileApiKeyStorage : IApiKeyStorage
{
    private readonly ApiKeyFile _apiKeyFile;

    public LicenceFileApiKeyStorage(string? fileRoot)
    {
        var filePath = Path.Combine(LicenceManager.GetDataDirectoryPath(fileRoot), Path.GetFileName(LicenceManager.ApiKeyFilePath));

        _apiKeyFile = new ApiKeyFile(filePath, new object());
        _apiKeyFile.Changed += (_, _) => Changed?.Invoke();
    }

    /// <summary>
    /// Null while the file is missing or unreadable.
    /// </summary>
    public string ApiKey => _apiKeyFile.ApiKey!;

    public void StartFileWatcher() => _apiKeyFile.StartFileWatcher();

    public void StopFileWatcher() => _apiKeyFile.StopFileWatcher();

    public event Action? Changed;
}
