namespace Ixsato.Licence.Client.Domain.Protocol;

/// <summary>
/// Where a licence came from: a licence file the user loaded, a download, or a borrowed shared
/// licence.
/// </summary>
public enum LicenceSource
{
    LocalFile,
    Server,
    Shared
}
