namespace Ixsato.Licence.Common.Licence.Helper;

/// <summary>
/// Facts about the running process.
/// </summary>
public static class ProcessHelper
{
    /// <summary>
    /// True when the process runs with administrator rights (elevated on Windows, root elsewhere).
    /// </summary>
    public static bool IsCurrentProcessAdmin() => Environment.IsPrivilegedProcess;
}
