using System.Windows.Markup;

using System.Runtime.CompilerServices;

namespace Ixsato.Licence.UI.WPF
{
	public class Utility
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void LoadXaml(object obj, string location)
		{
		}
	}
}
