using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.Ports;

/// <summary>
/// Provides the optional migration configuration.
/// </summary>
public interface IMigrationConfigProvider
{
    /// <summary>
    /// Check this before GetConfig, because the migration configuration is optional.
    /// </summary>
    bool IsConfigPresent { get; }

    MigrationConfig GetConfig();

    /// <summary>
    /// Address of the login-session API (the configuration's BffBaseUrl); null when it is not set.
    /// </summary>
    string? LoginApiUrl { get; }

    /// <summary>
    /// Routes one user, identified by email and app, to the legacy or ten-duke backend.
    /// </summary>
    MigrationTarget GetTargetForUser(string email, int appId);
}
