using Ixsato.Licence.Common.Common;
using Ixsato.Licence.Common.Debug;
using Ixsato.Licence.Common.Enums;
using Ixsato.Licence.Database.Enums;
using Ixsato.UI;
using Ixsato.UI.WPF;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Ixsato.Licence.Database.Common;
using Ixsato.Licence.Common.Common.Web;
using System.Web;
using Ixsato.Licence.Common;
using Ixsato.Licence.Common.Common.Business;
using Ixsato.Licence.Database.Web;

namespace Ixsato.Licence.UI.WPF.Controls
{
    public partial class LicenceControl : Control
    {
        /// <summary>
        /// The static constructor runs once, before the first instance or static member is used.
        /// Every property must therefore be registered here, ahead of any template or binding that
        /// refers to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static LicenceControl()
        {
            // The default is null, so the control starts without a manager. The changed callback
            // fires only when the value actually changes, so assigning the same manager again does
            // not run it.
            LicenceManagerProperty = DependencyProperty.Register(nameof(LicenceManager), typeof(LicenceManager), typeof(LicenceControl),
                new PropertyMetadata(null
                    , _licenceManagerPropertyChanged));

            // The panel starts as Invalid until code holding the private key picks one. Templates
            // should treat Invalid as "nothing chosen yet".
            _shownPanelPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ShownPanel), typeof(LicencePanelEnum), typeof(LicenceControl),
                new PropertyMetadata(LicencePanelEnum.Invalid));

            // The public field must come from the key just registered above. Only code that holds
            // the key can call SetValue, while bindings and GetValue use this public field.
            ShownPanelProperty = _shownPanelPropertyKey.DependencyProperty;

            // This is a settable flag, so the callback can switch panels whether the change comes
            // from a binding or from code. Setting it to the value it already has does not call
            // the callback.
            ShowCreatingAccountPanelProperty = DependencyProperty.Register(nameof(ShowCreatingAccountPanel), typeof(bool), typeof(LicenceControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, _showCreatingAccountPanelPropertyChanged));

            // Same rule as the flag above: the callback runs only on a real false/true change.
            ReconnectingProperty = DependencyProperty.Register(nameof(Reconnecting), typeof(bool), typeof(LicenceControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, _reconnectingPropertyChanged));

            // Same rule as the flags above: the callback fires only when the value changes.
            ShowBorrowShareLicencePanelProperty = DependencyProperty.Register(nameof(ShowBorrowShareLicencePanel), typeof(bool), typeof(LicenceControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, _showBorrowShareLicencePanelPropertyChanged));

            // Loading can be set only through the key. Templates can bind to it to show progress
            // while a call is running.
            _loadingPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Loading), typeof(bool), typeof(LicenceControl),
                new PropertyMetadata(false));

            LoadingProperty = _loadingPropertyKey.DependencyProperty;

            // The key is kept so the control can update the login it shows. The empty default
            // keeps bindings from receiving null before sign-in.
            LoginPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Login), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            LoginProperty = LoginPropertyKey.DependencyProperty;

            // The callback runs only when code holding this key changes the value. Callers can
            // read IsLogged but cannot set it.
            IsLoggedPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsLogged), typeof(bool), typeof(LicenceControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, _isLoggedPropertyChanged));

            IsLoggedProperty = IsLoggedPropertyKey.DependencyProperty;

            // The expiry values below are held as strings, so formatting happens before they are
            // set here and templates show them as given.
            _tokenExpirationDaysPropertyKey = DependencyProperty.RegisterReadOnly(nameof(TokenExpirationDays), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            TokenExpirationDaysProperty = _tokenExpirationDaysPropertyKey.DependencyProperty;

            _isValidLicencePropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsValidLicence), typeof(bool), typeof(LicenceControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

            IsValidLicenceProperty = _isValidLicencePropertyKey.DependencyProperty;

            // The licence type starts as Invalid, matching IsValidLicence, which starts false.
            _licenceTypePropertyKey = DependencyProperty.RegisterReadOnly(nameof(LicenceType), typeof(LicenceType), typeof(LicenceControl),
                new FrameworkPropertyMetadata(LicenceType.Invalid, FrameworkPropertyMetadataOptions.None));

            LicenceTypeProperty = _licenceTypePropertyKey.DependencyProperty;

            _isBorrowShareLicencePropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsBorrowShareLicence), typeof(bool), typeof(LicenceControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

            IsBorrowShareLicenceProperty = _isBorrowShareLicencePropertyKey.DependencyProperty;

            _isTrialLicencePropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsTrialLicence), typeof(bool), typeof(LicenceControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

            IsTrialLicenceProperty = _isTrialLicencePropertyKey.DependencyProperty;

            _licenceExpirationDatePropertyKey = DependencyProperty.RegisterReadOnly(nameof(LicenceExpirationDate), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            LicenceExpirationDateProperty = _licenceExpirationDatePropertyKey.DependencyProperty;

            _licenceExpirationDaysPropertyKey = DependencyProperty.RegisterReadOnly(nameof(LicenceExpirationDays), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            LicenceExpirationDaysProperty = _licenceExpirationDaysPropertyKey.DependencyProperty;

            // This is registered separately from LicenceExpirationDate, so the two can hold
            // different text. Each has its own key.
            _trueLicenceExpirationDatePropertyKey = DependencyProperty.RegisterReadOnly(nameof(TrueLicenceExpirationDate), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            TrueLicenceExpirationDateProperty = _trueLicenceExpirationDatePropertyKey.DependencyProperty;

            // This is writable, unlike the other licence values, so a date can be entered from
            // outside. The default is default(DateTime), which is DateTime.MinValue, so the
            // callback should not read an unset date as a real borrow limit.
            BorrowExpirationDateShareLicenceProperty = DependencyProperty.Register(nameof(BorrowExpirationDateShareLicence), typeof(DateTime), typeof(LicenceControl),
                new PropertyMetadata(default(DateTime), new PropertyChangedCallback(BorrowExpirationDateShareLicencePropertyChanged)));

            _hardWareIdPropertyKey = DependencyProperty.RegisterReadOnly(nameof(HardWareId), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            HardWareIdProperty = _hardWareIdPropertyKey.DependencyProperty;

            // The status is text for display, set only through this key and empty until a
            // standalone licence is read.
            StandAloneLicenceStatusPropertyKey = DependencyProperty.RegisterReadOnly(nameof(StandAloneLicenceStatus), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            StandAloneLicenceStatusProperty = StandAloneLicenceStatusPropertyKey.DependencyProperty;

            _standAloneLicenceExpirationPropertyKey = DependencyProperty.RegisterReadOnly(nameof(StandAloneLicenceExpiration), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            StandAloneLicenceExpirationProperty = _standAloneLicenceExpirationPropertyKey.DependencyProperty;

            // The error messages below each start empty. Templates can hide a message while it is
            // empty, and code should reset it to empty to clear an earlier error.
            _exceptionCreateAccountMessagePropertyKey = DependencyProperty.RegisterReadOnly(nameof(ExceptionCreateAccountMessage), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            ExceptionCreateAccountMessageProperty = _exceptionCreateAccountMessagePropertyKey.DependencyProperty;

            _exceptionConnectionMessagePropertyKey = DependencyProperty.RegisterReadOnly(nameof(ExceptionConnectionMessage), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            ExceptionConnectionMessageProperty = _exceptionConnectionMessagePropertyKey.DependencyProperty;

            _exceptionDeconnectionMessagePropertyKey = DependencyProperty.RegisterReadOnly(nameof(ExceptionDeconnectionMessage), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            ExceptionDeconnectionMessageProperty = _exceptionDeconnectionMessagePropertyKey.DependencyProperty;

            _exceptionLicenceMessagePropertyKey = DependencyProperty.RegisterReadOnly(nameof(ExceptionLicenceMessage), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            ExceptionLicenceMessageProperty = _exceptionLicenceMessagePropertyKey.DependencyProperty;

            _exceptionBorrowShareLicenceMessagePropertyKey = DependencyProperty.RegisterReadOnly(nameof(ExceptionBorrowShareLicenceMessage), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            ExceptionBorrowShareLicenceMessageProperty = _exceptionBorrowShareLicenceMessagePropertyKey.DependencyProperty;

            // No metadata is given here, so the default is null rather than string.Empty as on the
            // other text properties. Bindings must cope with a null name.
            AppNameProperty = DependencyProperty.Register(nameof(AppName), typeof(string), typeof(LicenceControl));

            ShowShopTextProperty = DependencyProperty.Register(nameof(ShowShopText), typeof(bool), typeof(LicenceControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

            // The shop address and text default to empty strings. Code that opens the shop page
            // needs a non-empty address, and ShowShopText is false by default.
            ShopURLProperty = DependencyProperty.Register(nameof(ShopURL), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            ShopTextProperty = DependencyProperty.Register(nameof(ShopText), typeof(string), typeof(LicenceControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None));

            // Each command is read-only and starts null, so command bindings stay inert until an
            // instance assigns them through the key. A PropertyMetadata with no arguments gives
            // the same null default as PropertyMetadata(null).
            ConnectionWeb_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ConnectionWeb_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata()); ConnectionWeb_CommandProperty = ConnectionWeb_CommandPropertyKey.DependencyProperty;

            _connectionStandAlone_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ConnectionStandAlone_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); ConnectionStandAlone_CommandProperty = _connectionStandAlone_CommandPropertyKey.DependencyProperty;

            _connection_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Connection_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata()); Connection_CommandProperty = _connection_CommandPropertyKey.DependencyProperty;

            _createAccountForTrial_GoTo_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(CreateAccountForTrial_GoTo_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); CreateAccountForTrial_GoTo_CommandProperty = _createAccountForTrial_GoTo_CommandPropertyKey.DependencyProperty;

            _cancelReconnection_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(CancelReconnection_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); CancelReconnection_CommandProperty = _cancelReconnection_CommandPropertyKey.DependencyProperty;

            _licenceWebBack_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(LicenceWebBack_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); LicenceWebBack_CommandProperty = _licenceWebBack_CommandPropertyKey.DependencyProperty;

            _licenceFileBack_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(LicenceFileBack_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); LicenceFileBack_CommandProperty = _licenceFileBack_CommandPropertyKey.DependencyProperty;

            _copyHardwareId_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(CopyHardwareId_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); CopyHardwareId_CommandProperty = _copyHardwareId_CommandPropertyKey.DependencyProperty;

            _chooseLicenceFile_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ChooseLicenceFile_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata()); ChooseLicenceFile_CommandProperty = _chooseLicenceFile_CommandPropertyKey.DependencyProperty;

            _reconnection_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Reconnection_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); Reconnection_CommandProperty = _reconnection_CommandPropertyKey.DependencyProperty;

            _deconnection_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Deconnection_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); Deconnection_CommandProperty = _deconnection_CommandPropertyKey.DependencyProperty;

            _getLicence_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(GetLicence_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); GetLicence_CommandProperty = _getLicence_CommandPropertyKey.DependencyProperty;

            _borrowShareLicence_GoTo_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(BorrowShareLicence_GoTo_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); BorrowShareLicence_GoTo_CommandProperty = _borrowShareLicence_GoTo_CommandPropertyKey.DependencyProperty;

            _releaseBorrowShareLicence_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ReleaseBorrowShareLicence_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); ReleaseBorrowShareLicence_CommandProperty = _releaseBorrowShareLicence_CommandPropertyKey.DependencyProperty;

            _borrowShareLicence_Validate_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(BorrowShareLicence_Validate_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); BorrowShareLicence_Validate_CommandProperty = _borrowShareLicence_Validate_CommandPropertyKey.DependencyProperty;

            _borrowShareLicence_GoToCancel_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(BorrowShareLicence_GoToCancel_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); BorrowShareLicence_GoToCancel_CommandProperty = _borrowShareLicence_GoToCancel_CommandPropertyKey.DependencyProperty;

            _createAccount_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(CreateAccount_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); CreateAccount_CommandProperty = _createAccount_CommandPropertyKey.DependencyProperty;

            _createAccountForTrial_GoToCancel_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(CreateAccountForTrial_GoToCancel_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); CreateAccountForTrial_GoToCancel_CommandProperty = _createAccountForTrial_GoToCancel_CommandPropertyKey.DependencyProperty;

            _return_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Return_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); Return_CommandProperty = _return_CommandPropertyKey.DependencyProperty;

            _quit_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Quit_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); Quit_CommandProperty = _quit_CommandPropertyKey.DependencyProperty;

            _forgett_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Forgett_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); Forgett_CommandProperty = _forgett_CommandPropertyKey.DependencyProperty;

            _shopLicence_CommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ShopLicence_Command), typeof(RelayCommand), typeof(LicenceControl),
                new PropertyMetadata(null)); ShopLicence_CommandProperty = _shopLicence_CommandPropertyKey.DependencyProperty;

            // Without this override the control has no default style, so it gets no template from
            // the theme dictionary and renders nothing. The key must be this exact type so a
            // derived class can still set its own key.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LicenceControl), new FrameworkPropertyMetadata(typeof(LicenceControl)));
        }
    }
}
