using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Common.DB;
using Ixsato.Licence.Common.Helpers;

namespace Ixsato.Licence.Client.Infrastructure.Storage;

/// <summary>
/// Reads a licence file: the XML form of Ixsato.Licence.Common's ApplicationLicence list
/// (ArrayOfApplicationLicence), one AppId, UserId and base64 Licence per entry, kept in file order.
/// </summary>
public class FeatureSortationParser : ILicenceFileParser
{
    /// <summary>
    /// A missing file or one that is not such XML throws.
    /// </summary>
    public List<ApplicationLicenceEntry> Parse(string filePath)
    {
        using var stream = File.OpenRead(filePath);
        var licences = XMLSerializationHelper.Deserialize<ApplicationLicence[]>(stream);
        return licences
            .Select(licence => new ApplicationLicenceEntry { AppId = licence.AppId, UserId = licence.UserId, Licence = licence.Licence })
            .ToList();
    }
}
