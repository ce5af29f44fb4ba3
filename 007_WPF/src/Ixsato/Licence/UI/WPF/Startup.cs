using System.Runtime.CompilerServices;
using System.Windows;

namespace Ixsato.Licence.UI.WPF
{
	public static class Startup
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Initialize()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void resolveAssemblies()
		{
		}
	}
}
