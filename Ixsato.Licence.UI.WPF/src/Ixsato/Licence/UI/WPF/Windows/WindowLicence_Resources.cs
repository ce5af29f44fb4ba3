using System.Globalization;
using System.Resources;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.CodeDom.Compiler;

namespace Ixsato.Licence.UI.WPF.Windows
{
	[CompilerGenerated]
	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	public class WindowLicence_Resources
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new ResourceManager("Ixsato.Licence.UI.WPF.Windows.WindowLicence_Resources", typeof(WindowLicence_Resources).Assembly);
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static CultureInfo Culture
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return resourceCulture;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				resourceCulture = value;
			}
		}

		public static string Title_WindowLicenceDialog
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ResourceManager.GetString("Title_WindowLicenceDialog", resourceCulture);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal WindowLicence_Resources()
		{
		}
	}
}
