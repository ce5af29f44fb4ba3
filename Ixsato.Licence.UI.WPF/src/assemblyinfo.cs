using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Markup;
using Ixsato.Core.Assemblies;
using Ixsato.UI.WPF;

[assembly: Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = false)]
[assembly: Obfuscation(Feature = "encrypt resource", Exclude = true, ApplyToMembers = false)]
[assembly: Obfuscation(Feature = "stack analysis", Exclude = true, ApplyToMembers = false)]
[assembly: Obfuscation(Feature = "call refy", Exclude = true, ApplyToMembers = false)]
[assembly: Obfuscation(Feature = "typeref", Exclude = true, ApplyToMembers = false)]
[assembly: Obfuscation(Feature = "use weak reference", Exclude = true, ApplyToMembers = false)]
[assembly: Obfuscation(Feature = "encrypt strings", Exclude = true, ApplyToMembers = false)]
[assembly: Obfuscation(Feature = "type scramble", Exclude = true, ApplyToMembers = false)]
[assembly: Obfuscation(Feature = "flow enhancer", Exclude = true, ApplyToMembers = false)]
[assembly: Obfuscation(Feature = "call proxy", Exclude = true, ApplyToMembers = false)]
[assembly: Obfuscation(Feature = "constant encoding", Exclude = true, ApplyToMembers = false)]
[assembly: Obfuscation(Feature = "anti ildasm", Exclude = true, ApplyToMembers = false)]
[assembly: Obfuscation(Feature = "antitamper", Exclude = true, ApplyToMembers = false)]
[assembly: Obfuscation(Feature = "forced anti-stacktrace with inlining", Exclude = true,
                    ApplyToMembers = false)]
[assembly: Obfuscation(Feature = "aggressive anti-debugger", Exclude = true, ApplyToMembers = false)]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

[assembly: XmlnsPrefix("http://schemas.ixsato.example/2025/xaml/ixsato", "Ixsato")]
[assembly: XmlnsPrefix("http://tempuri.org/Ixsato.UI.WPF", "ai")]

[assembly: XmlnsDefinition("http://schemas.ixsato.example/2025/xaml/ixsato",
                           "Ixsato.Licence.UI.WPF.Controls.MeOnlineActivationDialogWindow")]
[assembly: XmlnsDefinition("http://schemas.ixsato.example/2025/xaml/ixsato", "Ixsato.UI.WPF.Controls.Common")]
[assembly: XmlnsDefinition("http://tempuri.org/Ixsato.UI.WPF", "Ixsato.Licence.UI.WPF.Controls.Common")]

[assembly: ThemeInfo(ResourceDictionaryLocation.None, //where theme specific resource dictionaries are located
                     //(used if a resource is not found in the page,
                     // or application resource dictionaries)
                     ResourceDictionaryLocation.SourceAssembly //where the generic resource dictionary is located
                     //(used if a resource is not found in the page,
                     // app, or any theme specific resource dictionaries)
                     )]

[assembly: SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
    Scope = "member", Target = "Ixsato.Licence.UI.WPF.Controls.UserDetail..ctor(Ixsato.Licence.UI.WPF.Controls.MeOnlineActivationDialogViewModel):System.Void")]

[assembly: UserAssembly]
[assembly: WMLicenceAssembly]

[assembly: AssemblyMetadata("IsTrimmable", "True")]
