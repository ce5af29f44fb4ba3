/*
 * A plain holder for the values the licence dialog shows: the application name, whether the shop
 * text appears, and the shop link and its text. WindowLicenceDialog copies them into its own
 * properties and into its licence control, and turns a null ShopUrl or ShopText into an empty
 * string.
 */
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.UI.WPF.Windows
{
	public class LicenceDialogOptions
	{
		private string _appName;

		/// <summary>
		/// Defaults to false, so the shop text stays hidden unless a caller sets it.
		/// </summary>
		private bool _showShopText;

		private string _shopUrl;

		private string _shopText;

		public string AppName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _appName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_appName = value;
			}
		}

		public bool ShowShopText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _showShopText;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_showShopText = value;
			}
		}

		public string ShopUrl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _shopUrl;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_shopUrl = value;
			}
		}

		public string ShopText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _shopText;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_shopText = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public LicenceDialogOptions()
		{
		}
	}
}
