using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Ixsato.Licence.UI.WPF
{
	public static class Startup
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Initialize()
		{
			resolveAssemblies();
		}

		/// <summary>
		/// Lets a host that loads this assembly from another folder find the assemblies it
		/// references beside it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void resolveAssemblies()
		{
			AssemlbyResolveHelper helper = new AssemlbyResolveHelper(typeof(Startup).Assembly.GetReferencedAssemblies().Select(assemblyName => assemblyName.Name).ToList());
			AppDomain.CurrentDomain.AssemblyResolve += helper.OnAssemlbyResolve;
		}
	}
}
