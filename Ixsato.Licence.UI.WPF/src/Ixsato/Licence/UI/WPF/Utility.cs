using System;
using System.Windows;
using System.Windows.Markup;

using System.Runtime.CompilerServices;

namespace Ixsato.Licence.UI.WPF
{
	public class Utility
	{
		/// <summary>
		/// Loads the XAML at a location of this assembly (such as "/Ixsato.Licence.UI.WPF;component/...")
		/// into an existing object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void LoadXaml(object obj, string location)
		{
			Application.LoadComponent(obj, new Uri(location, UriKind.Relative));
		}
	}
}
