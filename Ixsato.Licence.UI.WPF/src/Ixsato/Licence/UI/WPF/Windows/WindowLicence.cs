/*
 * A templated licence window whose public settings are all dependency properties, so a style or
 * binding can supply them. The static constructor registers them and points the default style key
 * at this type. OnApplyTemplate finds the button and LicencePanel named in that template and wires
 * their events. The button opens the panel's connection dialog, the panel's Return hides it again,
 * and its Quit closes the window. Handlers on the previous parts are removed before new ones are
 * added, so applying a template again leaves one subscription per part.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using Ixsato.Core.Utils;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.UI.WPF.Controls;
using Ixsato.UI.WPF.Windows;
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.UI.WPF.Windows
{
	public class WindowLicence : global::Ixsato.UI.WPF.Windows.Window
	{
		public static readonly DependencyProperty AppNameProperty;

		private Button _btn_ShowConnection;

		public static DependencyProperty ShowShopTextProperty;

		public static DependencyProperty ShopURLProperty;

		public static DependencyProperty ShopTextProperty;

		private LicencePanel _licencePanel;

		public static readonly DependencyProperty LicenceManagerProperty;

		public string AppName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)GetValue(AppNameProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(AppNameProperty, value);
			}
		}

		public bool ShowShopText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (bool)GetValue(ShowShopTextProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(ShowShopTextProperty, value);
			}
		}

		public string ShopURL
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)GetValue(ShopURLProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(ShopURLProperty, value);
			}
		}

		public string ShopText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)GetValue(ShopTextProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(ShopTextProperty, value);
			}
		}

		public ILicenceManager LicenceManager
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (ILicenceManager)GetValue(LicenceManagerProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(LicenceManagerProperty, value);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static WindowLicence()
		{
			AppNameProperty = DependencyProperty.Register("AppName", typeof(string), typeof(WindowLicence));
			// No change callback is given, so a new manager is only stored here and nothing in
			// this class reacts to it.
			LicenceManagerProperty = DependencyProperty.Register("LicenceManager", typeof(ILicenceManager), typeof(WindowLicence), new PropertyMetadata((PropertyChangedCallback)null));
			// Shop text is hidden by default.
			ShowShopTextProperty = DependencyProperty.Register("ShowShopText", typeof(bool), typeof(WindowLicence), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));
			ShopURLProperty = DependencyProperty.Register("ShopURL", typeof(string), typeof(WindowLicence));
			ShopTextProperty = DependencyProperty.Register("ShopText", typeof(string), typeof(WindowLicence));
			// Makes WPF look up the theme style keyed by typeof(WindowLicence), which supplies the
			// template with the PART_ names; without it the base window's style applies and
			// OnApplyTemplate finds no parts.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowLicence), new FrameworkPropertyMetadata(typeof(WindowLicence)));
		}

		/// <summary>
		/// Leaves LicenceManager at its default of null until it is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WindowLicence()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public WindowLicence(ILicenceManager licenceManager)
		{
			LicenceManager = licenceManager;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// OnApplyTemplate can run again when the template changes, so the old parts are
			// unhooked first; otherwise a reused part would raise each handler twice.
			if (_btn_ShowConnection != null)
				_btn_ShowConnection.Click -= _btn_ShowConnection_Click;
			if (_licencePanel != null)
				_licencePanel.QuitEvent -= _closeWindow;
			if (_licencePanel != null)
				_licencePanel.ReturnEvent -= _hideConnection;
			// The "as" casts give null when a part is missing or has another type; the null checks
			// below then skip wiring, so such a template still loads but the button does nothing.
			_btn_ShowConnection = GetTemplateChild("PART_btn_ShowConnection") as Button;
			_licencePanel = GetTemplateChild("PART_LicencePanel") as LicencePanel;
			if (_btn_ShowConnection != null)
				_btn_ShowConnection.Click += _btn_ShowConnection_Click;
			if (_licencePanel != null)
				_licencePanel.QuitEvent += _closeWindow;
			if (_licencePanel != null)
				_licencePanel.ReturnEvent += _hideConnection;
		}

		/// <summary>
		/// Opens the licence panel's connection dialog over the window's content.
		/// </summary>
		private void _btn_ShowConnection_Click(object sender, RoutedEventArgs e)
		{
			_licencePanel?.ShowConnectionDialog();
		}

		/// <summary>
		/// Returning from the licence panel hides the connection dialog that the button opened;
		/// the panel's licence check still decides whether it stays.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _hideConnection(object sender, EventArgs e)
		{
			_licencePanel?.HideConnectionDialog();
		}

		/// <summary>
		/// Quitting from the licence panel closes the window.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _closeWindow(object sender, EventArgs e)
		{
			Close();
		}
	}
}
