// Stand-in for the maker's core and WPF libraries (not available here): the marker attributes that
// Ixsato.Licence.UI.WPF's assemblyinfo.cs puts on its assembly. They only mark it; nothing here reads them.
using System;

namespace Ixsato.Core.Assemblies
{
    /// <summary>
    /// Marks an assembly of the maker's own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class UserAssemblyAttribute : Attribute
    {
    }
}

namespace Ixsato.UI.WPF
{
    /// <summary>
    /// Marks an assembly of the licence UI.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class WMLicenceAssemblyAttribute : Attribute
    {
    }
}
