using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixsato.Licence.Common.Licence;
using Ixsato.UI.WPF;
using Ixsato.UI.WPF.Commands;
using Ixsato.Licence.UI.WPF.Interfaces;
using Ixsato.Licence.Database.Enums;

namespace Ixsato.Licence.UI.WPF.Controls
{
    public partial class LicenceControl : Control
    {
        #region Constructors

        public LicenceControl()
        {
            
        }
        #region Properties

        #region LicenceManager
        public ILicenceManager LicenceManager
        {
            get => (ILicenceManager)GetValue(LicenceManagerProperty);
            set => SetValue(LicenceManagerProperty, value);
        }
        /// <summary>
        /// Swapping the manager detaches the old one before the new one is attached, so the new
        /// manager is the one that ends up wired.
        /// </summary>
        private static void _licenceManagerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
                (d as LicenceControl)?._detachLicenceManager((e.OldValue as ILicenceManager));
            if (e.NewValue != null)
                (d as LicenceControl)?._attachLicenceManager((e.NewValue as ILicenceManager));
        }
        #endregion

        #region ShownPanel
        public LicencePanelEnum ShownPanel
        {
            get => (LicencePanelEnum)GetValue(ShownPanelProperty);
            private set => SetValue(ShownPanelProperty, value);
        }
        #endregion

        #region ShowCreatingAccountPanel
        public bool ShowCreatingAccountPanel
        {
            get => (bool)GetValue(ShowCreatingAccountPanelProperty);
            set => SetValue(ShowCreatingAccountPanelProperty, value);
        }
        /// <summary>
        /// This callback is async void. An exception in the panel update cannot be caught by the
        /// code that set the property.
        /// </summary>
        private static async void _showCreatingAccountPanelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            await ((LicenceControl)d)._updateShownPanel();
        }
        #endregion

        #region Reconnecting
        public bool Reconnecting
        {
            get => (bool)GetValue(ReconnectingProperty);
            set => SetValue(ReconnectingProperty, value);
        }
        private static async void _reconnectingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            await ((LicenceControl)d)._updateShownPanel();
        }
        #endregion

        #region ShowBorrowShareLicencePanel
        public bool ShowBorrowShareLicencePanel
        {
            get => (bool)GetValue(ShowBorrowShareLicencePanelProperty);
            set => SetValue(ShowBorrowShareLicencePanelProperty, value);
        }
        private static async void _showBorrowShareLicencePanelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            await ((LicenceControl)d)._updateShownPanel();
        }
        #endregion

        #region Loading
        public bool Loading
        {
            get => (bool)GetValue(LoadingProperty);
            private set => SetValue(LoadingProperty, value);
        }
        /// <summary>
        /// Guard for the command workers. It returns true only when this call switched Loading from
        /// false to true; a second caller gets false while Loading is set.
        /// </summary>
        protected bool LockLoading()
        {
            if(!Loading)
            {
                Loading = true;
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Returns true only when this call switched Loading from true to false.
        /// </summary>
        protected bool UnlockLoading()
        {
            if (Loading)
            {
                Loading = false;
                return true;
            }
            else
                return false;
        }
        #endregion

        #region Login
        public string Login
        {
            get => (string)GetValue(LoginProperty);
            private set => SetValue(LoginProperty, value);
        }
        #endregion

        #region IsLogged
        public bool IsLogged
        {
            get => (bool)GetValue(IsLoggedProperty);
            private set => SetValue(IsLoggedProperty, value);
        }
        private static async void _isLoggedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            await ((LicenceControl)d)._updateShownPanel();
        }
        #endregion


        #region TokenExpirationDays
        public string TokenExpirationDays
        {
            get => (string)GetValue(TokenExpirationDaysProperty);
            private set => SetValue(TokenExpirationDaysProperty, value);
        }
        #endregion


        #region IsValidLicence
        public bool IsValidLicence
        {
            get => (bool)GetValue(IsValidLicenceProperty);
            private set => SetValue(IsValidLicenceProperty, value);
        }
        #endregion

        #region LicenceType
        public LicenceType LicenceType
        {
            get => (LicenceType)GetValue(LicenceTypeProperty);
            private set => SetValue(LicenceTypeProperty, value);
        }
        #endregion

        #region IsBorrowShareLicence
        public bool IsBorrowShareLicence
        {
            get => (bool)GetValue(IsBorrowShareLicenceProperty);
            private set => SetValue(IsBorrowShareLicenceProperty, value);
        }
        #endregion

        #region IsTrialLicence
        public bool IsTrialLicence
        {
            get => (bool)GetValue(IsTrialLicenceProperty);
            private set => SetValue(IsTrialLicenceProperty, value);
        }
        #endregion

        #region LicenceExpirationDate
        public string LicenceExpirationDate
        {
            get => (string)GetValue(LicenceExpirationDateProperty);
            private set => SetValue(LicenceExpirationDateProperty, value);
        }
        #endregion

        #region LicenceExpirationDays
        public string LicenceExpirationDays
        {
            get => (string)GetValue(LicenceExpirationDaysProperty);
            private set => SetValue(LicenceExpirationDaysProperty, value);
        }
        #endregion

        #region TrueLicenceExpirationDate
        public string TrueLicenceExpirationDate
        {
            get => (string)GetValue(TrueLicenceExpirationDateProperty);
            private set => SetValue(TrueLicenceExpirationDateProperty, value);
        }
        #endregion

        #region BorrowExpirationDateShareLicence    
        public DateTime BorrowExpirationDateShareLicence
        {
            get => (DateTime)GetValue(BorrowExpirationDateShareLicenceProperty);
            set => SetValue(BorrowExpirationDateShareLicenceProperty, value);
        }
        private static void BorrowExpirationDateShareLicencePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LicenceControl licenceControl = (LicenceControl)d;
        }
        #endregion

        #region HardWareId
        public string HardWareId
        {
            get => (string)GetValue(HardWareIdProperty);
            private set => SetValue(HardWareIdProperty, value);
        }
        #endregion
        #region StandAloneLicenceStatus
        public string StandAloneLicenceStatus
        {
            get => (string)GetValue(StandAloneLicenceStatusProperty);
            private set => SetValue(StandAloneLicenceStatusProperty, value);
        }
        #endregion
        #region StandAloneLicenceExpiration
        public string StandAloneLicenceExpiration
        {
            get => (string)GetValue(StandAloneLicenceExpirationProperty);
            private set => SetValue(StandAloneLicenceExpirationProperty, value);
        }
        #endregion

        #region ExceptionCreateAccountMessage
        public string ExceptionCreateAccountMessage
        {
            get => (string)GetValue(ExceptionCreateAccountMessageProperty);
            private set => SetValue(ExceptionCreateAccountMessageProperty, value);
        }
        #endregion
        #region ExceptionConnectionMessage
        public string ExceptionConnectionMessage
        {
            get => (string)GetValue(ExceptionConnectionMessageProperty);
            private set => SetValue(ExceptionConnectionMessageProperty, value);
        }
        #endregion


        #region ExceptionDeconnectionMessage
        public string ExceptionDeconnectionMessage
        {
            get => (string)GetValue(ExceptionDeconnectionMessageProperty);
            private set => SetValue(ExceptionDeconnectionMessageProperty, value);
        }
        #endregion

        #region ExceptionLicenceMessage
        public string ExceptionLicenceMessage
        {
            get => (string)GetValue(ExceptionLicenceMessageProperty);
            private set => SetValue(ExceptionLicenceMessageProperty, value);
        }
        #endregion

        #region ExceptionBorrowShareLicenceMessage
        public string ExceptionBorrowShareLicenceMessage
        {
            get => (string)GetValue(ExceptionBorrowShareLicenceMessageProperty);
            private set => SetValue(ExceptionBorrowShareLicenceMessageProperty, value);
        }
        #endregion

        #region AppName
        public string AppName
        {
            get => (string)GetValue(AppNameProperty);
            set => SetValue(AppNameProperty, value);
        }
        #endregion
        #region ShowShopText
        public bool ShowShopText
        {
            get => (bool)GetValue(ShowShopTextProperty);
            set => SetValue(ShowShopTextProperty, value);
        }
        #endregion

        #region ShopURL
        public string ShopURL
        {
            get => (string)GetValue(ShopURLProperty);
            set => SetValue(ShopURLProperty, value);
        }
        #endregion
        #region ShopText
        public string ShopText
        {
            get => (string)GetValue(ShopTextProperty);
            set => SetValue(ShopTextProperty, value);
        }

        #endregion
        #endregion
        #endregion

        #region Private and Protected Manager
        /// <summary>
        /// Each attach adds two handlers, so every manager property change refreshes both the panel
        /// and the shop. A first panel refresh runs at once.
        /// </summary>
        private void _attachLicenceManager(ILicenceManager manager)
        {
            if (manager != null)
            {
                manager.PropertyChanged += (sender, e) => { _updateShownPanel(); };
                manager.PropertyChanged += (sender, e) => { _updateShop(); };
                _ = _updateShownPanel();
            }
        }
        private void _detachLicenceManager(ILicenceManager manager)
        {
            if (manager != null)
            {
                manager.PropertyChanged -= (sender, e) => { _updateShownPanel(); };
            }
        }
        #endregion



        #region Commands Behavior
        /// <summary>
        /// Runs one connection attempt under the Loading guard. If another guarded operation is
        /// running, it returns false at once and does nothing else.
        /// </summary>
        private async Task<bool> _connection()
        {
            if(LockLoading())
            {
                await _clearMessage();
                await _invalidCreateAcount();
                await _invalidReconnect();
                await _invalidPassword();
                // A login that TrimSafe turns into null stops the attempt here. The message is set
                // and the guard is released before returning false.
                if (Login.TrimSafe() == null)
                { ExceptionConnectionMessage = Properties.Resources.LoginNotFound; return UnlockLoading() && false ; }


                // The awaited clear above only removes messages whose cause is gone. This forced
                // pass clears every connection, account, licence and borrow message once the
                // attempt succeeds, and it is not awaited.
                _ = _clearMessage(forceClear: true);
                // UnlockLoading runs before the && operand, so Loading is cleared on every return
                // path. The literal after it only fixes the result.
                return UnlockLoading() && true; 
            }
            // Reached only when LockLoading returned false, so the result is always false.
            return UnlockLoading() && false;
        }
        private async Task<bool> _deconnection()
        {
            if (LockLoading())
            {
                await _clearMessage();

                _ = _clearMessage( forceClear: true);
                return UnlockLoading() && true;
            }
            return UnlockLoading() && false;
        }
        private async Task<bool> _updateLicence()
        {
            if (LockLoading())
            {
                await _clearMessage();
                await _invalidCreateAcount();
                await _invalidReconnect();
                await _invalidPassword();

                _ = _clearMessage( forceClear: true);
                return UnlockLoading() && true;
            }
            return UnlockLoading() && false;
        }
        private async Task<bool> _borrowShareLicence()
        {
            if (LockLoading())
            {
                await _clearMessage();
                await _invalidCreateAcount();
                await _invalidReconnect();
                await _invalidPassword();

                _ = _clearMessage( forceClear: true);
                return UnlockLoading() && true;
            }
            return UnlockLoading() && false;
        }
        private async Task<bool> _releaseBorrowShareLicence()
        {
            if (LockLoading())
            {
                await _clearMessage();
                await _invalidCreateAcount();
                await _invalidReconnect();
                await _invalidPassword();

                _ = _clearMessage( forceClear: true);
                return UnlockLoading() && true;
            }
            return UnlockLoading() && false;
        }
        private async Task<bool> _createAccount()
        {
            if (LockLoading())
            {
                await _clearMessage();
                await _invalidCreateAcount();
                await _invalidReconnect();
                await _invalidPassword();

                _ = _clearMessage( forceClear: true);
                return UnlockLoading() && true;
            }
            return UnlockLoading() && false;
        }
        /// <summary>
        /// Web and file modes are set as an exclusive pair before the licence is launched, so the
        /// panel logic never sees both set.
        /// </summary>
        private async Task _connectionWeb()
        {
            if(LicenceManager != null)
            {
                LicenceManager.Web = true;
                LicenceManager.StandAlone = false;
                LicenceManager.LaunchLicence();
            }
        }
        private async Task _connectionStandAlone()
        {
            if (LicenceManager != null)
            {
                LicenceManager.Web = false;
                LicenceManager.StandAlone = true;
                LicenceManager.LaunchLicence();
            }
        }
        /// <summary>
        /// Clearing both modes sends the user back to the choice panel on the next panel update,
        /// unless the user is logged in.
        /// </summary>
        private async Task _licenceFileBack()
        {
            if (LicenceManager != null)
            {
                LicenceManager.Web = false;
                LicenceManager.StandAlone = false;
                _ = _updateShownPanel();
            }
        }
        private async Task _licenceWebBack()
        {
            if (LicenceManager != null)
            {
                LicenceManager.Web = false;
                LicenceManager.StandAlone = false;
                _ = _updateShownPanel();
            }
        }
        /// <summary>
        /// The login comes from the source of the active mode. With no mode set, the login is an
        /// empty string.
        /// </summary>
        private async Task _updateLogin()
        {
            if (LicenceManager.Web)
                Login = LicenceManager.LoginWeb;
            else if(LicenceManager.StandAlone)
                Login = LicenceManager.LoginFile;
            else
                Login = "";
        }
        private async Task _updateIsLogged()
        {
            IsLogged = LicenceManager.IsLogged;
        }
        private async Task _updateTokenExpirationDays()
        {
            if ( LicenceManager?.TokenExpirationDays != null)
            {
                TokenExpirationDays = string.Format(Properties.Resources.TokenExpirationDays, LicenceManager?.TokenExpirationDays);
            }
            else
                TokenExpirationDays = null;
        }
        /// <summary>
        /// A borrowed shared licence overrides the manager's flag. It counts as valid exactly when
        /// a borrow expiry date is present. The check uses the LicenceType already stored on the
        /// control, so call _updateLicenceType first.
        /// </summary>
        private async Task _updateIsValidLicence()
        {
            if (LicenceManager?.LicenceIsValid == true)
                IsValidLicence = LicenceManager.LicenceIsValid;
            else
                IsValidLicence = false;

            if (LicenceType == Database.Enums.LicenceType.BorrowshareLicence)
                IsValidLicence = LicenceManager.BorrowExpirationDateShareLicence != null;
        }
        private async Task _updateLicenceType()
        {
            LicenceType = LicenceManager.LicenceType;
        }
        /// <summary>
        /// Maps the manager's error text by substring. Only messages containing these exact English
        /// phrases are replaced by the resource texts; any other text is shown as it is.
        /// </summary>
        private async Task _updateExceptionLicenceMessage()
        {
            if (LicenceManager?.LicenceExceptionMessage is null)
                ExceptionLicenceMessage = null;
            else if (LicenceManager.LicenceExceptionMessage.Contains("Access to the path"))
                ExceptionLicenceMessage = Properties.Resources.ExceptionLicenceFileIsUsed;
            else if (LicenceManager.LicenceExceptionMessage.Contains("Could not find file "))
            {
                ExceptionLicenceMessage = string.Format(Properties.Resources.ExceptionLicenceFileInvalid, LicenceManager.FileLicencePath);
            }
            else
                ExceptionLicenceMessage = LicenceManager.LicenceExceptionMessage;
        }
        private async Task _updateIsBorrowShareLicence()
        {
            if (LicenceManager?.BorrowExpirationDateShareLicence != null)
                IsBorrowShareLicence = true;
            else
                IsBorrowShareLicence = false;
        }

        /// <summary>
        /// The trial flag is only refreshed in web mode; in file mode the last value stays.
        /// </summary>
        private async Task _updateIsTrialLicence()
        {
            if (LicenceManager?.Web == true)
            {
                IsTrialLicence = LicenceManager.IsTrialLicence;
            }
        }
        /// <summary>
        /// The borrow branch formats the borrow expiry, not LicenceExpirationDays. It is still only
        /// reached when LicenceExpirationDays is not null.
        /// </summary>
        private async Task _updateLicenceExpirationDays()
        {
            if (LicenceManager?.LicenceExpirationDays is null)
            {
                LicenceExpirationDate = "";
                LicenceExpirationDays = null;
            }
            else
            {
                if (LicenceManager.LicenceType == Database.Enums.LicenceType.BorrowshareLicence)
                {
                    LicenceExpirationDate = string.Format(Properties.Resources.LicenceExpirationDate, LicenceManager?.BorrowExpirationDateShareLicence == null ? "" : ((DateTime)LicenceManager?.BorrowExpirationDateShareLicence).ToString("dd/MM/yyyy"));
                    // TimeSpan.Days truncates toward zero. An expiry 10 days and 20 hours ahead
                    // shows 10, and one 20 hours ahead shows 0. A date already past gives zero or
                    // a negative count.
                    LicenceExpirationDays = string.Format(Properties.Resources.LicenceExpirationDays, LicenceManager?.BorrowExpirationDateShareLicence == null ? "" : ((TimeSpan)((DateTime)LicenceManager?.BorrowExpirationDateShareLicence - DateTime.Now)).Days);
                }
                else
                {
                    // In "dd/MM/yyyy" the '/' is the current culture's date separator, so the
                    // output follows the user's culture.
                    LicenceExpirationDate = string.Format(Properties.Resources.LicenceExpirationDate, LicenceManager?.LicenceExpirationDays == null ? "" : ((DateTime)LicenceManager?.LicenceExpirationDays).ToString("dd/MM/yyyy"));
                    LicenceExpirationDays = string.Format(Properties.Resources.LicenceExpirationDays, LicenceManager?.LicenceExpirationDays == null ? "" : ((TimeSpan)((DateTime)LicenceManager?.LicenceExpirationDays - DateTime.Now)).Days);
                }
            }
        }

        /// <summary>
        /// The formatted date keeps a trailing ", " so that it can be followed by more text; an
        /// absent date gives an empty string.
        /// </summary>
        private async Task _updateTrueLicenceExpirationDate()
        {
            if (LicenceManager?.TrueLicenceExpirationDate == null)
                TrueLicenceExpirationDate = "";
            else
                TrueLicenceExpirationDate = String.Format("{0:dd/MM/yyyy}, ", ((DateTime)LicenceManager?.TrueLicenceExpirationDate));
        }
        /// <summary>
        /// A null hardware id leaves the previous value shown.
        /// </summary>
        private async Task _updateHardwareId()
        {
            if (LicenceManager?.HardWareId != null)
                HardWareId = String.Format("{0}", ((string)LicenceManager?.HardWareId));
        }
        /// <summary>
        /// Only sets the status in file mode and never clears it when leaving that mode.
        /// </summary>
        private async Task _updateStandAloneLicenceStatus()
        {
            if (LicenceManager?.StandAlone != null)
            {
                if (LicenceManager.StandAlone)
                    StandAloneLicenceStatus = Properties.Resources.Expiration;
            }
        }
        /// <summary>
        /// Only changes the text in file mode; in other modes the previous text stays.
        /// </summary>
        private async Task _updateStandAloneLicenceExpiration()
        {
            if (LicenceManager?.StandAlone != null)
            {
                if (LicenceManager.StandAlone)
                {
                    if (LicenceManager?.LicenceExpirationDays is null)
                        StandAloneLicenceExpiration = "";
                    else if (LicenceManager.LicenceExpirationDays == Convert.ToDateTime("01/01/3000"))
                        StandAloneLicenceExpiration = "dans 3000";
                    else
                        StandAloneLicenceExpiration = LicenceManager.LicenceExpirationDays.Value.ToRemainingText();
                }
            }
        }

        /// <summary>
        /// Cancelling the dialog leaves the manager's path unchanged. Any failure while building or
        /// showing the dialog is dropped. For an extension ".abc" the filter reads ".abc
        /// files|*.abc".
        /// </summary>
        private async Task _chooseLicenceFile()
        {
            if (LicenceManager != null)
            {
                try
                {
                    Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                    openFileDialog.InitialDirectory = LicenceManager.FileLicenceDirectory;
                    openFileDialog.FileName = LicenceManager.FileLicenceName;
                    openFileDialog.DefaultExt = LicenceManager.FileLicenceExtension;
                    openFileDialog.Filter = $"{LicenceManager.FileLicenceExtension} files|*{LicenceManager.FileLicenceExtension}";
                    if (openFileDialog.ShowDialog() == true)
                    {
                        LicenceManager.FileLicencePath = openFileDialog.FileName;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Refreshes every displayed value from the manager. None of these workers awaits anything,
        /// so each one runs to completion before the next starts even though the tasks are
        /// discarded. The order therefore matters: the licence type must be set before validity is
        /// computed, because validity reads the control's own LicenceType.
        /// </summary>
        private async Task _initializeAsync()
        {
            _ = _updateLicenceType();
            _ = _updateIsValidLicence();
            _ = _updateIsBorrowShareLicence();
            _ = _updateIsTrialLicence();
            _ = _updateLicenceExpirationDays();
            _ = _updateTrueLicenceExpirationDate();
            _ = _updateHardwareId();
            _ = _updateTokenExpirationDays();
            _ = _updateExceptionLicenceMessage();
            _ = _updateLogin();
            _ = _updateIsLogged();
            _ = _updateShownPanel();
            _ = _updateStandAloneLicenceStatus();
            _ = _updateStandAloneLicenceExpiration();
        }
        /// <summary>
        /// Pas à utiliser directenent, utiliser plutôt _initializeAync()
        /// </summary>
        private async Task _updateShownPanel()
        {
            if (IsLogged == true)
            {
                ShownPanel = LicencePanelEnum.LicencePanel;
            }
            else if (LicenceManager!=null)
            {
                if (LicenceManager.StandAlone == true)
                    ShownPanel = LicencePanelEnum.FilePanel;
                else if (LicenceManager.Web == true)
                {
                    if (ShowBorrowShareLicencePanel == true)
                        ShownPanel = LicencePanelEnum.BorrowShareLicencePanel;
                    else if (ShowCreatingAccountPanel == true)
                        ShownPanel = LicencePanelEnum.CreateAccountPanel;
                    else if (Reconnecting == true)
                        ShownPanel = LicencePanelEnum.ReconnectPanel;
                    else
                        ShownPanel = LicencePanelEnum.WebPanel;
                }
                else
                    ShownPanel = LicencePanelEnum.ChoicePanel;
            }
        }
        private async Task _invalidReconnect()
        {
            if (LicenceManager != null)
                Reconnecting = LicenceManager.Reconnecting;
            else
                Reconnecting = false;
            _ = _updateShownPanel();
        }
        private async Task _invalidPassword()
        {
            _ = _updateShownPanel();
        }
        private async Task _invalidCreateAcount()
        {
            if (LicenceManager != null)
                ShowCreatingAccountPanel = LicenceManager.ShowCreatingAccountPanel;
            else
                ShowCreatingAccountPanel = false;
            _ = _updateShownPanel();
        }
        /// <summary>
        /// Without forceClear, the connection and account messages are cleared only when the
        /// manager reports an invalid login. The licence message is cleared only while the manager
        /// holds a licence error, and the borrow message only while it holds none. With no manager
        /// attached, LoginIsValid and the licence error both read as null, so only the borrow
        /// message is cleared.
        /// </summary>
        private async Task _clearMessage(bool forceClear = false)
        {
            if (LicenceManager?.LoginIsValid == false || forceClear == true)
            {
                ExceptionCreateAccountMessage = null;
                ExceptionConnectionMessage = null;
            }
            if (LicenceManager?.LicenceExceptionMessage != null || forceClear == true)
            {
                ExceptionLicenceMessage = null;
            }
            if (LicenceManager?.LicenceExceptionMessage == null || forceClear == true)
            {
                ExceptionBorrowShareLicenceMessage = null;
            }
        }
        /// <summary>
        /// Both branches use the same shop address and text. Only the visibility of the text
        /// differs: it is hidden in file mode.
        /// </summary>
        private async Task _updateShop()
        {
            if (LicenceManager?.StandAlone == true)
            {
                ShowShopText = false;
                ShopURL = Properties.Settings.Default.UrlShop;
                ShopText = Properties.Settings.Default.UrlShopText;
            }
            else
            {
                ShowShopText = true;
                ShopURL = Properties.Settings.Default.UrlShop;
                ShopText = Properties.Settings.Default.UrlShopText;
            }
        }
        #endregion

        #region Actions
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        /// <summary>
        /// Will be called when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this._initializeCommands();
        }
        #endregion

        #region Commands
        private void _initializeCommands()
        {
            ConnectionWeb_Command = new DelegateCommand(ConnectionWeb_Action);
            ConnectionStandAlone_Command = new DelegateCommand(ConnectionStandAlone_Action);
            Connection_Command = new AsyncCommand(Connection_Action);
            CreateAccountForTrial_GoTo_Command = new DelegateCommand(CreateAccountForTrial_GoTo_Action);
            CancelReconnection_Command = new DelegateCommand(CancelReconnection_Action);
            LicenceWebBack_Command = new DelegateCommand(LicenceWebBack_Action);
            LicenceFileBack_Command = new DelegateCommand(_licenceFileBack_Action);
            CopyHardwareId_Command = new DelegateCommand(CopyHardwareId_Action);
            ChooseLicenceFile_Command = new AsyncCommand(ChooseLicenceFile_Action);
            Reconnection_Command = new DelegateCommand(Reconnection_Action);
            Deconnection_Command = new AsyncCommand(Deconnection_Action);
            GetLicence_Command = new AsyncCommand(GetLicence_Action);
            BorrowShareLicence_GoTo_Command = new DelegateCommand(BorrowShareLicence_GoTo_Action);
        }

        public ICommand ConnectionWeb_Command { get; private set; }
        public async void ConnectionWeb_Action(object parameter)
        {
            _ = _connectionWeb();
        }

        public ICommand ConnectionStandAlone_Command { get; private set; }
        public async void ConnectionStandAlone_Action(object parameter)
        {
            _ = _connectionStandAlone();
        }

        public ICommand Connection_Command { get; private set; }
        /// <summary>
        /// Error code 1 disconnects the manager before showing the invalid password message for the
        /// current login. Other codes of this exception type show nothing.
        /// </summary>
        public async void Connection_Action(object parameter)
        {
            try
            {
                _ = await _connection();
            }
            catch (LicenceExceptionConnection ex)
            {
                switch (ex.ErrorCode)
                {
                    case 1:
                        await LicenceManager.Disconnect();
                        ExceptionConnectionMessage = String.Format(Properties.Resources.PasswordInvalid, Login);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                if (ex is LicenceExceptionConnection)
                {
                    ExceptionConnectionMessage = ((LicenceExceptionConnection)ex).Content;
                }
                else
                    ExceptionConnectionMessage = ex.Message;
            }
        }

        public ICommand CreateAccountForTrial_GoTo_Command { get; private set; }
        public async void CreateAccountForTrial_GoTo_Action(object parameter)
        {
            if(LicenceManager!=null)
                LicenceManager.ShowCreatingAccountPanel = true;
            await _clearMessage( forceClear: true);
        }

        public ICommand BorrowShareLicence_GoTo_Command { get; private set; }

        public ICommand CancelReconnection_Command { get; private set; }
        /// <summary>
        /// Resets all three sub-panel flags on the manager and then refreshes everything, which
        /// brings the user back to the plain web panel when web mode is active and not logged in.
        /// </summary>
        public async void CancelReconnection_Action(object parameter)
        {
            if (LicenceManager != null)
            {
                LicenceManager.Reconnecting = false;
                LicenceManager.ShowCreatingAccountPanel = false;
                LicenceManager.ShowBorrowShareLicencePanel = false;
            }
            await _initializeAsync();
        }

        public ICommand LicenceWebBack_Command { get; private set; }
        private async void LicenceWebBack_Action(object parameter)
        {
            _ = _licenceWebBack();
        }

        public ICommand LicenceFileBack_Command { get; private set; }
        private async void _licenceFileBack_Action(object parameter)
        {
            _ = _licenceFileBack();
        }

        public ICommand CopyHardwareId_Command { get; private set; }
        private void CopyHardwareId_Action(object parameter)
        {
            // With no hardware id yet, the clipboard is left untouched.
            if (HardWareId != null)
                Clipboard.SetText(HardWareId);
        }

        public ICommand ChooseLicenceFile_Command { get; private set; }
        public async void ChooseLicenceFile_Action(object parameter)
        {
            // On ouvre une fenêtre de sélection de fichier
            _ = _chooseLicenceFile();
        }

        public ICommand Reconnection_Command { get; private set; }
        /// <summary>
        /// The control's own borrow and account flags are cleared first, so that the panel update
        /// can reach the reconnect panel, which ranks below them.
        /// </summary>
        private async void Reconnection_Action(object parameter)
        {
            ShowCreatingAccountPanel = false;
            ShowBorrowShareLicencePanel = false;
            if (LicenceManager != null)
                LicenceManager.Reconnecting = true;
            await _initializeAsync();
        }

        public ICommand Deconnection_Command { get; private set; }
        /// <summary>
        /// After the disconnect, the stored licence file path and the login are cleared. Every
        /// display value is refreshed afterwards, even when the disconnect threw.
        /// </summary>
        private async void Deconnection_Action(object parameter)
        {
            
            try
            {
                await _deconnection();
                if (LicenceManager != null)
                    LicenceManager.RemoveLicenceFilePath();
                Login = null;
            }
            catch (LicenceExceptionDeconnection ex)
            {
                // Error code 2 shows the support message filled with the login of the active mode;
                // other codes show the exception content.
                if (ex.ErrorCode == 2)
                    ExceptionDeconnectionMessage = String.Format(Properties.Settings.Default.ContactSupportMessage, LicenceManager?.Web == true ? LicenceManager?.LoginWeb : LicenceManager?.LoginFile);
                else
                    ExceptionDeconnectionMessage = ex.Content;
            }
            catch (Exception ex)
            {
                ExceptionDeconnectionMessage = ex.Message;
            }

            await _initializeAsync();

        }

        public ICommand GetLicence_Command { get; private set; }
        /// <summary>
        /// Error code 2 shows the support message, and code 4 shows the message that the borrowed
        /// file is not replaced. Other codes show the exception content. For the create exception,
        /// only code 5 sets a message.
        /// </summary>
        public async void GetLicence_Action(object parameter)
        {
            try
            {
                _ = await _updateLicence();
            }
            catch (LicenceExceptionGetLicence ex)
            {
                if (ex.ErrorCode == 2)
                    ExceptionLicenceMessage = String.Format(Properties.Settings.Default.ContactSupportMessage, LicenceManager?.Web == true ? LicenceManager?.LoginWeb : LicenceManager?.LoginFile);
                else if (ex.ErrorCode == 4)
                    ExceptionLicenceMessage = Properties.Resources.BorrowShareLicenceFileNoReplace;
                else
                    ExceptionLicenceMessage = ex.Content;
            }
            catch (LicenceExceptionCreateLicence ex)
            {
                if (ex.ErrorCode == 5)
                    ExceptionLicenceMessage = @$"Le logiciel 'Ixsato.VAR.VDS.Licence.Tool.exe' n'a pas été trouvé";
            }
            catch (Exception ex)
            {
                ExceptionLicenceMessage = ex.Message;
            }
        }

        #endregion
    }
}
