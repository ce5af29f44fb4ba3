namespace Ixsato.Licence.Client.Domain.Enums;

/// <summary>
/// Which licensing backend a user is routed to during the V5 -> V6 migration.
/// </summary>
public enum MigrationTarget
{
    /// <summary>
    /// Legacy comes first, so it is the default value.
    /// </summary>
    Legacy,
    TenDuke
}
