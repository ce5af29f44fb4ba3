using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.UI.WPF
{
	/// <summary>
	/// Holds the assembly names to resolve. OnAssemlbyResolve has the signature of an
	/// AppDomain.AssemblyResolve handler.
	/// </summary>
	public class AssemlbyResolveHelper
	{
		private List<string> _assemblyNames;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AssemlbyResolveHelper(string assemblyName)
		{
			_assemblyNames = new List<string> { assemblyName };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AssemlbyResolveHelper(List<string> assemblyNames)
		{
			_assemblyNames = assemblyNames;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Assembly OnAssemlbyResolve(object sender, ResolveEventArgs args)
		{
			// Only the names held are resolved, from the folder of this assembly; any other
			// name, or a file that is not there, is left to the other handlers.
			string name = new AssemblyName(args.Name).Name;
			if (!_assemblyNames.Contains(name))
				return null;
			string path = Path.Combine(Path.GetDirectoryName(typeof(AssemlbyResolveHelper).Assembly.Location), name + ".dll");
			return File.Exists(path) ? Assembly.LoadFrom(path) : null;
		}
	}
}
