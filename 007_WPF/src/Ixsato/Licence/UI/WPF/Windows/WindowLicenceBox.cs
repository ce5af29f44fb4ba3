using System;
using System.Windows;

using Ixsato.Core.Utils;
using Ixsato.Licence.Common.Licence;
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.UI.WPF.Windows
{
	/// <summary>
	/// The static constructor makes Startup.Initialize run once, before the first call to any Show
	/// overload.
	/// </summary>
	public static class WindowLicenceBox
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		static WindowLicenceBox()
		{
			Startup.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Show(ILicenceManager licenceManager)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Show(ILicenceManager licenceManager, LicenceDialogOptions dialogOptions)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Show(ILicenceManager licenceManager, Window owner)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Show(ILicenceManager licenceManager, Window owner, LicenceDialogOptions dialogOptions)
		{
		}

		/// <summary>
		/// Overload for a native owner handle, for hosts that have no WPF Window.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Show(ILicenceManager licenceManager, IntPtr ownerPtr)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Show(ILicenceManager licenceManager, IntPtr ownerPtr, LicenceDialogOptions dialogOptions)
		{
		}
	}
}
