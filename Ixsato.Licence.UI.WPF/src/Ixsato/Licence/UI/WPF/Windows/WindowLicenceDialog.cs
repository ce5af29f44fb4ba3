/*
 * A modal dialog around a licence control. AppName and LicenceManager are ordinary dependency
 * properties. ShowShopText, ShopURL and ShopText are registered read-only, and their keys stay
 * private, so only this class can write them. The constructors give the manager to both the window
 * and the control, and copy any options to both. Closing the dialog clears the control's manager;
 * Return closes the dialog, while Quit also shuts the application down.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using Ixsato.Core.Utils;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.UI.WPF.Controls;
using Ixsato.UI.WPF.Windows;

namespace Ixsato.Licence.UI.WPF.Windows
{
	public sealed partial class WindowLicenceDialog : global::Ixsato.UI.WPF.Windows.Window
	{
		public static readonly DependencyProperty AppNameProperty;

		/// <summary>
		/// The setter of ShowShopText writes through this key, since a SetValue call on the public
		/// read-only property throws.
		/// </summary>
		private static DependencyPropertyKey _showShopTextPropertyKey;

		public static readonly DependencyProperty ShowShopTextProperty;

		private static DependencyPropertyKey _shopURLPropertyKey;

		public static readonly DependencyProperty ShopURLProperty;

		private static DependencyPropertyKey _shopTextPropertyKey;

		public static readonly DependencyProperty ShopTextProperty;

		public static readonly DependencyProperty LicenceManagerProperty;

		public string AppName
		{
			get { return (string)GetValue(AppNameProperty); }
			set { SetValue(AppNameProperty, value); }
		}

		public bool ShowShopText
		{
			get { return (bool)GetValue(ShowShopTextProperty); }
			set { SetValue(_showShopTextPropertyKey, value); }
		}

		public string ShopURL
		{
			get { return (string)GetValue(ShopURLProperty); }
			set { SetValue(_shopURLPropertyKey, value); }
		}

		public string ShopText
		{
			get { return (string)GetValue(ShopTextProperty); }
			set { SetValue(_shopTextPropertyKey, value); }
		}

		public ILicenceManager LicenceManager
		{
			get { return (ILicenceManager)GetValue(LicenceManagerProperty); }
			set { SetValue(LicenceManagerProperty, value); }
		}

		static WindowLicenceDialog()
		{
			AppNameProperty = DependencyProperty.Register("AppName", typeof(string), typeof(WindowLicenceDialog), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
			_showShopTextPropertyKey = DependencyProperty.RegisterReadOnly("ShowShopText", typeof(bool), typeof(WindowLicenceDialog), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));
			ShowShopTextProperty = _showShopTextPropertyKey.DependencyProperty;
			// Defaults to an empty string, unlike AppName, which defaults to null.
			_shopURLPropertyKey = DependencyProperty.RegisterReadOnly("ShopURL", typeof(string), typeof(WindowLicenceDialog), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));
			ShopURLProperty = _shopURLPropertyKey.DependencyProperty;
			_shopTextPropertyKey = DependencyProperty.RegisterReadOnly("ShopText", typeof(string), typeof(WindowLicenceDialog), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));
			ShopTextProperty = _shopTextPropertyKey.DependencyProperty;
			LicenceManagerProperty = DependencyProperty.Register("LicenceManager", typeof(ILicenceManager), typeof(WindowLicenceDialog), new PropertyMetadata((PropertyChangedCallback)null));
		}

		public WindowLicenceDialog(ILicenceManager licenceManager)
		{
			// Must run before _licenceControl is used on the next lines.
			InitializeComponent();
			LicenceManager = licenceManager;
			// The manager is handed to the control directly, not through a binding, so later
			// changes to LicenceManager do not reach the control.
			_licenceControl.LicenceManager = licenceManager;
		}

		/// <summary>
		/// Options left null keep the dialog's defaults; the control's shop values follow the
		/// manager once it reports a change.
		/// </summary>
		public WindowLicenceDialog(ILicenceManager licenceManager, LicenceDialogOptions dialogOptions)
			: this(licenceManager)
		{
			if (dialogOptions != null)
			{
				// Copied as given, so a null AppName stays null.
				AppName = dialogOptions.AppName;
				ShowShopText = dialogOptions.ShowShopText;
				// Null becomes an empty string, the registered default; for example, a null
				// ShopUrl gives ShopURL "".
				ShopURL = dialogOptions.ShopUrl ?? string.Empty;
				ShopText = dialogOptions.ShopText ?? string.Empty;
				// The control gets the values read back from this window's properties, so it sees
				// the strings after null has become empty.
				_licenceControl.AppName = AppName;
				_licenceControl.ShowShopText = ShowShopText;
				_licenceControl.ShopURL = ShopURL;
				_licenceControl.ShopText = ShopText;
			}
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Looked up with WindowLicence_Resources.Culture; while that is null, ResourceManager
			// uses the current UI culture.
			Title = WindowLicence_Resources.Title_WindowLicenceDialog;
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			// The control leaves the manager's events, so the closed dialog is not kept alive.
			_licenceControl.LicenceManager = null;
		}

		private void _licenceControl_ReturnEvent(object sender, EventArgs e)
		{
			// Closing ends the ShowDialog call in WindowLicenceBox.
			Close();
		}

		/// <summary>
		/// Quit closes the dialog and ends the host application.
		/// </summary>
		private void _licenceControl_QuitEvent(object sender, EventArgs e)
		{
			Close();
			// When Application.Current is null, only the dialog closes.
			Application.Current?.Shutdown();
		}
	}
}
