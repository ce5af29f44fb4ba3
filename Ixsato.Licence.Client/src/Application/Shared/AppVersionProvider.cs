using System.Reflection;

namespace Ixsato.Licence.Client.Presentation.Util;

/// <summary>
/// The running application's version, against which a licence's relative mass is weighed.
/// </summary>
public static class AppVersionProvider
{
    /// <summary>
    /// The major version of the entry assembly; 0 when there is none.
    /// </summary>
    public static int CurrentApplicationMass => Assembly.GetEntryAssembly()?.GetName().Version?.Major ?? 0;
}
