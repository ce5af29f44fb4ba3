using System.Diagnostics;
using System.Reflection;

namespace Ixsato.Licence.Client.Application.Helpers;

/// <summary>
/// Folders the licence manager can keep its files in, found from the running assemblies. Each
/// returns null when it finds none, so callers can fall through to the next.
/// </summary>
public static class Get
{
    /// <summary>
    /// Folder of the first assembly on the current call stack that is not part of the runtime
    /// (System.*, Microsoft.*, mscorlib, netstandard) and has a location on disk.
    /// </summary>
    public static string? FirstExecutingNonSystemModuleDirectoryPath()
    {
        return FirstExecutingModuleDirectoryPath(assembly => !IsSystemAssembly(assembly));
    }

    /// <summary>
    /// Folder of the first assembly on the current call stack that has a location on disk.
    /// </summary>
    public static string? FirstExecutingModuleDirectoryPath()
    {
        return FirstExecutingModuleDirectoryPath(_ => true);
    }

    /// <summary>
    /// Folder of the program's entry assembly.
    /// </summary>
    public static string? EntryAssemblyLocationFolderPath()
    {
        return DirectoryOf(Assembly.GetEntryAssembly());
    }

    private static string? FirstExecutingModuleDirectoryPath(Func<Assembly, bool> accept)
    {
        foreach (var frame in new StackTrace().GetFrames())
        {
            var assembly = frame.GetMethod()?.Module.Assembly;
            if (assembly is not null && accept(assembly) && DirectoryOf(assembly) is { } directoryPath)
            {
                return directoryPath;
            }
        }

        return null;
    }

    private static string? DirectoryOf(Assembly? assembly)
    {
        // Assemblies loaded from memory or bundled in a single file have an empty location.
        var location = assembly is null || assembly.IsDynamic ? null : assembly.Location;
        return string.IsNullOrEmpty(location) ? null : Path.GetDirectoryName(location);
    }

    private static bool IsSystemAssembly(Assembly assembly)
    {
        var name = assembly.GetName().Name ?? string.Empty;
        return name is "System" or "mscorlib" or "netstandard"
            || name.StartsWith("System.", StringComparison.Ordinal)
            || name.StartsWith("Microsoft.", StringComparison.Ordinal);
    }
}
