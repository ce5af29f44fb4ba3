/*
 * Gathers diagnostic facts about the running process and its loaded assemblies and renders them as
 * text blocks for logging. GetAllAssemblies and GetLicenceAssemblies turn each loaded assembly, or
 * only those whose name mentions a licence, into an AssemblyInfo through CreateAssemblyInfo, and
 * DetectVersionConflicts groups the full list by name. The Format methods take these results, or a
 * RuntimeInfo from GetRuntimeInfo, and return multi-line strings that each start with a header
 * line such as a count or a START_RUNTIME marker. Nothing is cached, so each call reads the
 * current AppDomain afresh.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Ixsato.Licence.Common.Utils.Logging
{
    public static class AssemblyLogger
    {
        public static RuntimeInfo GetRuntimeInfo()
        {
            var info = new RuntimeInfo
            {
                ClrVersion = RuntimeInformation.FrameworkDescription,
                OsVersion = RuntimeInformation.OSDescription,
                Is64BitProcess = RuntimeInformation.ProcessArchitecture == Architecture.X64,
                Is64BitOS = RuntimeInformation.OSArchitecture == Architecture.X64,
                MachineName = System.Environment.MachineName,
                UserName = System.Environment.UserName,
                ProcessorCount = System.Environment.ProcessorCount
            };

            // Get AppDomain info
            var appDomain = System.AppDomain.CurrentDomain;
            info.AppDomainName = appDomain.FriendlyName;
            info.BaseDirectory = appDomain.BaseDirectory;

            // Get entry assembly info
            var entryAssembly = Assembly.GetEntryAssembly();
            // GetEntryAssembly can return null, for example when managed code is hosted from
            // unmanaged code; the three entry fields then keep their empty-string defaults.
            if (entryAssembly != null)
            {
                info.EntryAssemblyName = entryAssembly.GetName().Name ?? string.Empty;
                info.EntryAssemblyVersion = entryAssembly.GetName().Version?.ToString() ?? string.Empty;
                info.EntryAssemblyLocation = entryAssembly.Location;
            }

            return info;
        }

        public static List<AssemblyInfo> GetLicenceAssemblies()
        {
            var result = new List<AssemblyInfo>();

            // Get all loaded assemblies from AppDomain
            var loadedAssemblies = System.AppDomain.CurrentDomain.GetAssemblies();

            foreach (var assembly in loadedAssemblies)
            {
                var name = assembly.GetName().Name ?? string.Empty;

                // Filter assemblies containing 'License' or 'Licence' in name
                if (name.IndexOf("License", System.StringComparison.OrdinalIgnoreCase) >= 0 ||
                    name.IndexOf("Licence", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    result.Add(CreateAssemblyInfo(assembly));
                }
            }

            return result;
        }

        public static List<AssemblyInfo> GetAllAssemblies()
        {
            var result = new List<AssemblyInfo>();

            // Get all loaded assemblies from AppDomain
            var loadedAssemblies = System.AppDomain.CurrentDomain.GetAssemblies();

            foreach (var assembly in loadedAssemblies)
            {
                result.Add(CreateAssemblyInfo(assembly));
            }

            return result;
        }

        public static List<VersionConflict> DetectVersionConflicts()
        {
            var result = new List<VersionConflict>();

            // Group assemblies by name
            var assemblies = GetAllAssemblies();
            var groupedByName = new Dictionary<string, List<AssemblyInfo>>();

            foreach (var asm in assemblies)
            {
                // Names are grouped with the dictionary's default comparer, which is ordinal and
                // case-sensitive, so names that differ only in case fall into separate groups.
                if (!groupedByName.TryGetValue(asm.Name, out var list))
                {
                    list = new List<AssemblyInfo>();
                    groupedByName[asm.Name] = list;
                }
                list.Add(asm);
            }

            // Find conflicts (same name, different versions)
            foreach (var group in groupedByName)
            {
                if (group.Value.Count > 1)
                {
                    var versions = new HashSet<string>();
                    foreach (var asm in group.Value)
                    {
                        versions.Add(asm.Version);
                    }

                    if (versions.Count > 1)
                    {
                        // IsLicenceAssembly and LoadContext of the conflict are not set here, so
                        // they keep their false and empty defaults.
                        var conflict = new VersionConflict
                        {
                            AssemblyName = group.Key,
                            LoadedVersions = group.Value
                        };
                        result.Add(conflict);
                    }
                }
            }

            return result;
        }

        public static string FormatRuntimeInfo(RuntimeInfo info)
        {
            var sb = new System.Text.StringBuilder();
            // The START_RUNTIME and END_RUNTIME lines bracket the block; Is64BitOS and
            // BaseDirectory are collected but not printed.
            sb.AppendLine("START_RUNTIME");
            sb.AppendLine($"\tCLR : {info.ClrVersion}");
            sb.AppendLine($"\tOS : {info.OsVersion}");
            sb.AppendLine($"\tProcess : {(info.Is64BitProcess ? "64-bit" : "32-bit")}");
            sb.AppendLine($"\tMachine : {info.MachineName}");
            sb.AppendLine($"\tUser : {info.UserName}");
            sb.AppendLine($"\tProcessors : {info.ProcessorCount}");
            sb.AppendLine($"\tAppDomain : {info.AppDomainName}");
            sb.AppendLine($"\tEntry Assembly : {info.EntryAssemblyName} v{info.EntryAssemblyVersion}");
            sb.AppendLine($"\tLocation : {info.EntryAssemblyLocation}");
            sb.AppendLine("END_RUNTIME");
            return sb.ToString();
        }

        public static string FormatAssemblyList(List<AssemblyInfo> assemblies, bool verbose = false)
        {
            var sb = new System.Text.StringBuilder();
            // Doubled braces in the interpolated string produce literal braces, so three
            // assemblies print as "{AssemblyCount=3}".
            sb.AppendLine($"{{AssemblyCount={assemblies.Count}}}");

            foreach (var asm in assemblies)
            {
                // Verbose mode changes only the heading line, which it indents and prefixes with
                // "LIC: "; the three detail lines are written in both modes.
                var prefix = verbose ? $"\tLIC: {asm.Name} {asm.Version}" : $"{asm.Name} {asm.Version}";
                sb.AppendLine(prefix);
                sb.AppendLine($"\t  Location : {asm.Location}");
                sb.AppendLine($"\t  GAC : {asm.IsInGAC}");
                sb.AppendLine($"\t  Context : {asm.LoadContext}");
            }

            return sb.ToString();
        }

        public static string FormatVersionConflicts(List<VersionConflict> conflicts)
        {
            var sb = new System.Text.StringBuilder();
            // Each conflict gets one heading line, then one indented line per loaded copy, in the
            // order DetectVersionConflicts grouped them.
            sb.AppendLine($"{{ConflictCount={conflicts.Count}}}");

            foreach (var conflict in conflicts)
            {
                sb.AppendLine($"CONFLICT: {conflict.AssemblyName}");
                foreach (var loaded in conflict.LoadedVersions)
                {
                    sb.AppendLine($"\tLoaded: {loaded.Version} from {loaded.Location}");
                }
            }

            return sb.ToString();
        }

        private static AssemblyInfo CreateAssemblyInfo(Assembly assembly)
        {
            var info = AssemblyInfo.FromAssembly(assembly);
            info.IsInGAC = assembly.GlobalAssemblyCache;
            // Dynamic assemblies are labelled "Dynamic" without asking for a load context; for the
            // others the context's ToString is used, and a null context gives "Unknown".
            info.LoadContext = assembly.IsDynamic ? "Dynamic" : System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(assembly)?.ToString() ?? "Unknown";
            return info;
        }
    }

    public class RuntimeInfo
    {
        public string ClrVersion { get; set; } = string.Empty;
        public string OsVersion { get; set; } = string.Empty;
        public bool Is64BitProcess { get; set; }
        public bool Is64BitOS { get; set; }
        public string MachineName { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        public int ProcessorCount { get; set; }
        public string AppDomainName { get; set; } = string.Empty;
        public string BaseDirectory { get; set; } = string.Empty;
        public string EntryAssemblyName { get; set; } = string.Empty;
        public string EntryAssemblyVersion { get; set; } = string.Empty;
        public string EntryAssemblyLocation { get; set; } = string.Empty;
    }

    public partial class AssemblyInfo
    {
        public string Name { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
        public string Location { get; set; } = string.Empty;
        public bool IsInGAC { get; set; }
        public string LoadContext { get; set; } = string.Empty;
    }

    public class VersionConflict
    {
        public string AssemblyName { get; set; } = string.Empty;
        public List<AssemblyInfo> LoadedVersions { get; set; } = new();
        public bool IsLicenceAssembly { get; set; }
        public string LoadContext { get; set; } = string.Empty;
    }
}
