using System.IO;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Common.Licence;

namespace Ixsato.Licence.Client.Application.UseCases.LoadApiKeyFile
{
    /// <summary>
    /// Takes an API key file as the application's (ApiKey.key in the data folder), where the API key
    /// storage reads it and its watcher sees the change.
    /// </summary>
    public static class ApiKeyFileHandler
    {
        /// <exception cref="IxsatoException">The file is missing, empty or holds no API key.</exception>
        public static void ReadFile(string filePath, LicenceSession session)
        {
            // Read as the API key storage reads it, so a file that holds no key is refused.
            var apiKeyFile = File.Exists(filePath) && new FileInfo(filePath).Length > 0 ? new ApiKeyFile(filePath, new object()) : null;
            apiKeyFile?.StopFileWatcher();
            if (string.IsNullOrEmpty(apiKeyFile?.ApiKey))
            {
                throw new IxsatoException($"The API key file {filePath} is missing, empty or holds no API key.", new ApiKeyNotFoundException(), "ApiKeyFileHandler.ReadFile");
            }

            var apiKeyFilePath = session.PathProvider.ApiKeyFilePath;
            if (Path.GetFullPath(filePath) != Path.GetFullPath(apiKeyFilePath))
            {
                // Copied beside it, then moved in place in one step: a copy straight over the
                // watched file fails while its watcher reads it.
                File.Copy(filePath, apiKeyFilePath + ".tmp", overwrite: true);
                File.Move(apiKeyFilePath + ".tmp", apiKeyFilePath, overwrite: true);
            }
        }
    }
}
