using System.Reflection;

namespace Ixsato.Licence.Common.Utils.Logging
{
    public partial class AssemblyInfo
    {
        /// <summary>
        /// The file version written into the assembly's PE header; empty when it has none.
        /// </summary>
        public string PEVersion { get; set; } = string.Empty;

        /// <summary>
        /// Name, version, PE version and location of a loaded assembly; dynamic assemblies have no
        /// location.
        /// </summary>
        public static AssemblyInfo FromAssembly(Assembly assembly)
        {
            var name = assembly.GetName();
            return new AssemblyInfo
            {
                Name = name.Name ?? string.Empty,
                Version = name.Version?.ToString() ?? string.Empty,
                PEVersion = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version ?? string.Empty,
                Location = assembly.IsDynamic ? string.Empty : assembly.Location
            };
        }
    }
}
