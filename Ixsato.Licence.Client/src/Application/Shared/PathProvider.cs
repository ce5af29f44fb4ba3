using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Protocol;

namespace Ixsato.Licence.Client.Presentation.Util;

/// <summary>
/// Where a session keeps its licence files, and what its product asks of a licence.
/// </summary>
public class PathProvider(LicenceSession session)
{
    private readonly LicenceSession _session = session;

    /// <summary>
    /// The application's licence folder (created on first use) in the data folder: the
    /// configuration's FileRoot, else the library's own folder, as for the storages.
    /// </summary>
    public string LicenceDirectoryPath => Directory.CreateDirectory(Path.Combine(DataDirectoryPath, $"Licences.{_session.AppId}")).FullName;

    /// <summary>
    /// The API key file the API key storage reads, as LicenceManager.ApiKeyFilePath names it.
    /// </summary>
    public string ApiKeyFilePath => Path.Combine(DataDirectoryPath, Path.GetFileName(LicenceManager.ApiKeyFilePath));

    private string DataDirectoryPath => LicenceManager.GetDataDirectoryPath(_session.Configuration?.FileRoot);

    /// <summary>
    /// The licence in active use, as the update last chose it.
    /// </summary>
    public string SoftLockactiveUseLicencePath => Path.Combine(LicenceDirectoryPath, "ActiveUseLicence.json");

    /// <summary>
    /// The product asks for the token's licence type, else for the highest type the user can
    /// reach.
    /// </summary>
    public ProductFeatureSet GetFeatures()
    {
        return new ProductFeatureSet(_session.LicenceType != LicenceType.None ? _session.LicenceType : _session.AccessibleLicenceTypes.Max());
    }

    public int GetBitnessOperatingSystem()
    {
        return Environment.Is64BitOperatingSystem ? 64 : 32;
    }
}
