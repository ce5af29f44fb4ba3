namespace Ixsato.Licence.Client.Domain.Protocol;

/// <summary>
/// Outcome of the protocol version check of the connection check.
/// </summary>
public enum VersionCompareResult
{
    UP_TO_DATE,
    NEW_VERSION_AVAILABLE
}
