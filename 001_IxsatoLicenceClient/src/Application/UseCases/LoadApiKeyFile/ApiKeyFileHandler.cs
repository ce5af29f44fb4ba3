using System.IO;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Exceptions;

namespace Ixsato.Licence.Client.Application.UseCases.LoadApiKeyFile
{
    /// <summary>
    /// Takes an API key file as the application's (ApiKey.key in the data folder), where the API key
    /// storage reads it and its watcher sees the change.
    /// </summary>
    public static class ApiKeyFileHandler
    {
        /// <exception cref="IxsatoException">The file is missing or empty.</exception>
        public static void ReadFile(string filePath, LicenceSession session)
        {
            if (!File.Exists(filePath) || new FileInfo(filePath).Length == 0)
            {
                throw new IxsatoException($"The API key file {filePath} is missing or empty.", new ApiKeyNotFoundException(), "ApiKeyFileHandler.ReadFile");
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
