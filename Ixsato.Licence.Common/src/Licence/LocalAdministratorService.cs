using System.Security.Principal;

namespace Ixsato.Licence.Services.Common.Services;

/// <summary>
/// Tells whether a user or an access rule's identity stands for the local administrators.
/// </summary>
public static class LocalAdministratorService
{
    /// <summary>
    /// True when the current user is in the local Administrators role (Windows); elsewhere, when
    /// the process runs as root.
    /// </summary>
    public static bool IsAdministrator()
    {
        if (!OperatingSystem.IsWindows())
            return Environment.IsPrivilegedProcess;

        using var identity = WindowsIdentity.GetCurrent();
        return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
    }

    /// <summary>
    /// True when the identity is the built-in Administrators group or the local Administrator
    /// account; false for null.
    /// </summary>
    public static bool IsAdministrator(SecurityIdentifier? identity)
    {
        return identity != null
               && (identity.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid)
                   || identity.IsWellKnown(WellKnownSidType.AccountAdministratorSid));
    }
}
