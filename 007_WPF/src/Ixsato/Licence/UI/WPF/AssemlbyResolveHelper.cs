using System;
using System.Collections.Generic;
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
		private List<string> _assemlbyNames;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AssemlbyResolveHelper(string assemblyName)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AssemlbyResolveHelper(List<string> assemblyNames)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Assembly OnAssemlbyResolve(object sender, ResolveEventArgs args)
		{
			return null;
		}
	}
}
