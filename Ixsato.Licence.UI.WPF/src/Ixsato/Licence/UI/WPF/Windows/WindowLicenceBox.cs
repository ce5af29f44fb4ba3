/*
 * Static entry points that build a WindowLicenceDialog and show it modally. The shorter overloads
 * pass null for the owner or the options to the full ones. The owner is either a WPF Window or a
 * native window handle, which is attached through WindowInteropHelper. The static constructor runs
 * Startup.Initialize before the first Show, so the assembly resolver is in place before the dialog
 * type loads its references.
 */
using System;
using System.Windows;

using Ixsato.Core.Utils;
using Ixsato.Licence.Client.Application.Contracts;
using System.Windows.Interop;
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.UI.WPF.Windows
{
	public static class WindowLicenceBox
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		static WindowLicenceBox()
		{
			// A static constructor runs once, before the first member of the class is used, so the
			// resolver is registered a single time however many dialogs are shown.
			Startup.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Show(ILicenceManager licenceManager)
		{
			Show(licenceManager, (Window)null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Show(ILicenceManager licenceManager, LicenceDialogOptions dialogOptions)
		{
			Show(licenceManager, (Window)null, dialogOptions);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Show(ILicenceManager licenceManager, Window owner)
		{
			Show(licenceManager, owner, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Show(ILicenceManager licenceManager, Window owner, LicenceDialogOptions dialogOptions)
		{
			WindowLicenceDialog dialog = new WindowLicenceDialog(licenceManager, dialogOptions);
			// With a null owner the dialog is shown without an owner.
			if (owner != null)
				dialog.Owner = owner;
			// Blocks until the dialog closes.
			dialog.ShowDialog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Show(ILicenceManager licenceManager, IntPtr ownerPtr)
		{
			Show(licenceManager, ownerPtr, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Show(ILicenceManager licenceManager, IntPtr ownerPtr, LicenceDialogOptions dialogOptions)
		{
			WindowLicenceDialog dialog = new WindowLicenceDialog(licenceManager, dialogOptions);
			// The handle is set before ShowDialog, so the dialog opens already owned by the native
			// window.
			new WindowInteropHelper(dialog).Owner = ownerPtr;
			dialog.ShowDialog();
		}
	}
}
