/*
 * This WPF templated control shows licence and connection state from an ILicenceManager through a
 * LicenceControl template part. Setting LicenceManager subscribes the panel to the manager's
 * connection, token and licence events. Loaded subscribes again and refreshes every flag, and
 * Unloaded unsubscribes. Each manager event is moved onto the dispatcher, where it recomputes the
 * read-only flags (IsLogged, IsValidLicence, IsStandAlone) and then ShownConnectionDialog. That
 * last property's change callback switches the template part between its dialog visual states. The
 * part's connection events trigger sign-in and licence download, and its return and quit events
 * are raised again as the panel's own ReturnEvent and QuitEvent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Events;
using Ixsato.UI.WPF.Commands;
using Ixsato.Licence.UI.WPF;

namespace Ixsato.Licence.UI.WPF.Controls
{
    public class LicencePanel : ContentControl
    {
        /// <summary>
        /// The template part found in OnApplyTemplate. It stays null until an applied template
        /// contains a LicenceControl named PART_LicenceControl, and every member except the
        /// connection handlers checks it for null first.
        /// </summary>
        private LicenceControl _licenceControl;
        /// <summary>
        /// Set by ShowConnectionDialog and HideConnectionDialog. While it is true,
        /// UpdateShownConnectionDialog keeps the dialog shown whatever the login and licence state
        /// is.
        /// </summary>
        private bool _clientShowConnectionDialog;

        #region DependencyProperties

        public string AppName
        {
            get => (string)GetValue(AppNameProperty);
            set => SetValue(AppNameProperty, value);
        }
        
        public bool ShowShopText
        {
            get => (bool)GetValue(ShowShopTextProperty);
            set => SetValue(ShowShopTextProperty, value);
        }

        public string ShopURL
        {
            get => (string)GetValue(ShopURLProperty);
            set => SetValue(ShopURLProperty, value);
        }
        
        public string ShopText
        {
            get => (string)GetValue(ShopTextProperty);
            set => SetValue(ShopTextProperty, value);
        }
        
        /// <summary>
        /// AppName, ShowShopText, ShopURL and ShopText have no change callbacks. Their values reach
        /// the template part only when _updateLicenceControl runs: on template application and when
        /// a manager is attached or detached.
        /// </summary>
        public static readonly DependencyProperty AppNameProperty = DependencyProperty.Register(
            nameof(AppName), typeof(string), typeof(LicencePanel), new FrameworkPropertyMetadata(null));
        
        public static DependencyProperty ShowShopTextProperty = DependencyProperty.Register(
            nameof(ShowShopText), typeof(bool), typeof(LicencePanel), new FrameworkPropertyMetadata(false));

        public static DependencyProperty ShopURLProperty = DependencyProperty.Register(
            nameof(ShopURL), typeof(string), typeof(LicencePanel), 
            new FrameworkPropertyMetadata(string.Empty));

        public static DependencyProperty ShopTextProperty = DependencyProperty.Register(
            nameof(ShopText), typeof(string), typeof(LicencePanel), 
            new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Every change goes through LicenceManagerPropertyCallback, which detaches the old
        /// manager, attaches the new one and recreates the show-dialog command.
        /// </summary>
        public static readonly DependencyProperty LicenceManagerProperty = DependencyProperty.Register(
           nameof(LicenceManager), typeof(ILicenceManager), typeof(LicencePanel),
           new PropertyMetadata(null, new PropertyChangedCallback(LicenceManagerPropertyCallback)));

        /// <summary>
        /// The setter is private, so only UpdateShownConnectionDialog writes this value. Its
        /// callback runs only when the value actually changes, so setting true twice raises one
        /// visual transition.
        /// </summary>
        private static DependencyPropertyKey ShownConnectionDialogPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(ShownConnectionDialog), typeof(bool), typeof(LicencePanel), 
            new PropertyMetadata(false, new PropertyChangedCallback(ShownConnectionDialogCallback)));
        public static readonly DependencyProperty ShownConnectionDialogProperty = ShownConnectionDialogPropertyKey.DependencyProperty;

        /// <summary>
        /// IsLogged, IsValidLicence and IsStandAlone are read-only outside the class, start as
        /// false and are written only by their Update methods.
        /// </summary>
        private static DependencyPropertyKey IsLoggedPropertyKey = DependencyProperty.RegisterReadOnly(
          nameof(IsLogged), typeof(bool), typeof(LicencePanel), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsLoggedProperty = IsLoggedPropertyKey.DependencyProperty;
        
        private static DependencyPropertyKey IsValidLicencePropertyKey = DependencyProperty.RegisterReadOnly(
          nameof(IsValidLicence), typeof(bool), typeof(LicencePanel), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsValidLicenceProperty = IsValidLicencePropertyKey.DependencyProperty;

        private static DependencyPropertyKey IsStandAlonePropertyKey = DependencyProperty.RegisterReadOnly(
          nameof(IsStandAlone), typeof(bool), typeof(LicencePanel), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsStandAloneProperty = IsStandAlonePropertyKey.DependencyProperty;

        //Commands
        private static readonly DependencyPropertyKey ShowConnectionDialogCommmandPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(ShowConnectionDialogCommmand), typeof(ICommand), typeof(LicencePanel),
            new PropertyMetadata(null));
        /// <summary>
        /// Stays null until the first LicenceManager change creates the command.
        /// </summary>
        public static readonly DependencyProperty ShowConnectionDialogCommmandProperty = ShowConnectionDialogCommmandPropertyKey.DependencyProperty;

        #endregion

        /// <summary>
        /// Pointing the default style key at LicencePanel lets the theme style supply the template.
        /// Making the panel non-focusable leaves keyboard focus to the template's controls.
        /// </summary>
        static LicencePanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LicencePanel), new FrameworkPropertyMetadata(typeof(LicencePanel)));
            FocusableProperty.OverrideMetadata(
                typeof(LicencePanel), new FrameworkPropertyMetadata(false));
        }
        /// <summary>
        /// The Loaded and Unloaded handlers tie the manager subscriptions to the panel's time in
        /// the visual tree.
        /// </summary>
        public LicencePanel()
        {
            this.Loaded += LicencePanel_Loaded;
            this.Unloaded += LicencePanel_Unloaded;
        }

        public ILicenceManager LicenceManager
        {
            get => (ILicenceManager)GetValue(LicenceManagerProperty);
            set => SetValue(LicenceManagerProperty, value);
        }

        public bool ShownConnectionDialog
        {
            get => (bool)GetValue(ShownConnectionDialogProperty);
            private set => SetValue(ShownConnectionDialogPropertyKey, value);
        }

        public bool IsLogged
        {
            get => (bool)GetValue(IsLoggedProperty);
            private set => SetValue(IsLoggedPropertyKey, value);
        }

        public bool IsValidLicence
        {
            get => (bool)GetValue(IsValidLicenceProperty);
            private set => SetValue(IsValidLicencePropertyKey, value);
        }

        public bool IsStandAlone
        {
            get => (bool)GetValue(IsStandAloneProperty);
            private set => SetValue(IsStandAlonePropertyKey, value);
        }

        /// <summary>
        /// Only pushes panel properties to the template part. The flags are refreshed later by
        /// Loaded or by the manager's events.
        /// </summary>
        private void AttachLicenceManager(ILicenceManager manager)
        {
            // Subscribe to the event when the connection state changes
            manager.ConnectionEvent += licenceManager_ConnectionEvent;
            manager.TokenChanged += licenceManager_TokenChanged;
            manager.LicenceChanged += licenceManager_LicenceChanged;

            _updateLicenceControl();
        }

        private void DetachLicenceManager(ILicenceManager manager)
        {
            // Unsubscribe from the event when the connection state changes
            manager.ConnectionEvent -= licenceManager_ConnectionEvent;
            manager.TokenChanged -= licenceManager_TokenChanged;
            manager.LicenceChanged -= licenceManager_LicenceChanged;

            _updateLicenceControl();
        }

        /// <summary>
        /// As an async void method it cannot be awaited. With the flag set,
        /// UpdateShownConnectionDialog takes its first branch and completes without any remote
        /// check.
        /// </summary>
        public async void ShowConnectionDialog()
        {
            _clientShowConnectionDialog = true;
            await UpdateShownConnectionDialog();
        }
        /// <summary>
        /// Clearing the flag hides the dialog only if the user is logged in, holds a valid licence,
        /// a licence type is loaded and the remote check then succeeds.
        /// </summary>
        public async void HideConnectionDialog()
        {
            _clientShowConnectionDialog = false;
            await UpdateShownConnectionDialog();
        }
        
        private async Task UpdateShownConnectionDialog(bool forceUpdate = false)
        {
            // The dialog is forced open when the client asked for it, the user is not logged in,
            // no valid licence is held, the caller forces it, or no licence is loaded; only
            // otherwise is the token checked remotely, and the dialog stays hidden only if that
            // check succeeds.
            if (_clientShowConnectionDialog || !this.IsLogged || !this.IsValidLicence || forceUpdate || LicenceManager.LicenceType == LicenceType.None)
                this.ShownConnectionDialog = true;
            else
            {
                // Only the check, without the updates that raise the manager's events again.
                bool result = (await LicenceManager.VerifConnectionAsync(ChangeOrigin.User, false, false)).SuccessfullyConnected;
                // For example, SuccessfullyConnected false gives ShownConnectionDialog true, and
                // true gives false.
                this.ShownConnectionDialog = !result;
            }
        }

        /// <summary>
        /// This method contains no await, so it runs to completion synchronously. Awaiting it only
        /// keeps the steps in order. Any exception from reading the token counts as not logged in.
        /// </summary>
        private async Task UpdateIsLogged()
        {
            try
            {
                this.IsLogged = LicenceManager.IsValidToken;
            }
            catch
            {
                this.IsLogged = false;
            }
        }

        /// <summary>
        /// The licence counts as valid exactly when ThrowIfInvalidLicence returns without throwing.
        /// </summary>
        private async Task UpdateIsValidLicence()
        {
            try
            {
                // A failed licence check is treated as no valid licence, which in turn keeps the
                // connection dialog shown.
                LicenceManager.ThrowIfInvalidLicence();
                this.IsValidLicence = true;
            }
            catch
            {
                this.IsValidLicence = false;
            }
        }

        private async Task UpdateIsStandAlone()
        {
            try
            {
                // If reading the token throws, that is caught too and the panel is treated as not
                // standalone.
                this.IsStandAlone = LicenceManager.IsStandAloneToken;
            }
            catch
            {
                this.IsStandAlone = false;
            }
        }

        /// <summary>
        /// The command ignores its parameter. CanExecute is true only after the template part has
        /// been found.
        /// </summary>
        private void InitShowConnectionDialogCommmand()
        {
            this.SetValue(ShowConnectionDialogCommmandPropertyKey, new RelayCommand(
                 new Action<object>((object o) => ShowConnectionDialog()),
                new Func<bool>(() => _licenceControl != null)));
        }

        public ICommand ShowConnectionDialogCommmand => (ICommand)GetValue(ShowConnectionDialogCommmandProperty);

        private static void LicenceManagerPropertyCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LicencePanel targetControl = (LicencePanel)d;

            if (e.OldValue != null) targetControl.DetachLicenceManager((ILicenceManager)e.OldValue);
            if (e.NewValue != null) targetControl.AttachLicenceManager((ILicenceManager)e.NewValue);

            // The command is recreated on every change of LicenceManager, including a change to
            // null.
            targetControl.InitShowConnectionDialogCommmand();
        }

        /// <summary>
        /// If no template has been applied yet, the new value changes no visual state until the
        /// next change. GoToElementState uses state groups declared on the template part itself,
        /// not on the panel's template.
        /// </summary>
        private static void ShownConnectionDialogCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LicencePanel targetControl = (LicencePanel)d;
            if (targetControl._licenceControl != null)
            {
                if (targetControl.ShownConnectionDialog)
                    VisualStateManager.GoToElementState(targetControl._licenceControl, "ConnectionDialogShown", true);
                else
                    VisualStateManager.GoToElementState(targetControl._licenceControl, "ConnectionDialogHidden", true);
            }
        }

        /// <summary>
        /// Handlers move from any earlier template part to the new one. If the template has no
        /// LicenceControl part, the previous part and its handlers stay in place.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            LicenceControl licenceControl = GetTemplateChild("PART_LicenceControl") as LicenceControl;
            if (licenceControl != null)
            {
                if (_licenceControl != null) _licenceControl.ReturnEvent -= _licenceControl_ReturnEvent;
                if (_licenceControl != null) _licenceControl.QuitEvent -= _licenceControl_QuitEvent;
                // The assignment inside the condition always yields a non-null value here, because
                // of the check above, so the ReturnEvent subscription is always made.
                if ((_licenceControl = licenceControl) != null) _licenceControl.ReturnEvent += _licenceControl_ReturnEvent;
                _licenceControl.QuitEvent += _licenceControl_QuitEvent;
                _licenceControl.InitializingConnection += _licenceControl_InitializingConnection;
                _licenceControl.InitializedConnection += _licenceControl_InitializedConnection;
                // The part has just been found, so the current panel property values are pushed to
                // it at once.
                _updateLicenceControl();
            }
        }

        private void _updateLicenceControl()
        {
            if (_licenceControl != null)
            {
                _licenceControl.AppName = this.AppName;
                VisualStateManager.GoToElementState(_licenceControl, this.ShowShopText ? "ShowShopText" : "HideShopText", true);
                _licenceControl.ShopURL = this.ShopURL;
                _licenceControl.ShopText = this.ShopText;
            }
        }

        private void LicencePanel_Loaded(object sender, RoutedEventArgs e)
        {
            // The manager's handlers, removed when the panel was unloaded, are added again once.
            if (LicenceManager != null) { DetachLicenceManager(LicenceManager); AttachLicenceManager(LicenceManager); }
#pragma warning disable 4014
            // The four calls run in this order. The first three finish synchronously, so
            // UpdateShownConnectionDialog reads the refreshed flags.
            UpdateIsValidLicence();
            UpdateIsStandAlone();
            UpdateIsLogged();
            UpdateShownConnectionDialog();
#pragma warning restore 4014
        }

        private void LicencePanel_Unloaded(object sender, RoutedEventArgs e)
        {
            // An unloaded panel stops following the manager, which would otherwise keep it alive.
            if (LicenceManager != null) DetachLicenceManager(LicenceManager);
        }

        private async void licenceManager_ConnectionEvent(object sender, ConnectionEventArgs e)
        {
            // The manager raises its events on any thread; the panel's flags are set on its own.
            if (!Dispatcher.CheckAccess()) { Dispatcher.InvokeAsync(() => licenceManager_ConnectionEvent(sender, e)); return; }
            // A connection event refreshes only the login flag. The licence and standalone flags
            // keep their last values.
            await UpdateIsLogged();
            await UpdateShownConnectionDialog();
        }

        private async void licenceManager_TokenChanged(object sender, TokenChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess()) { Dispatcher.InvokeAsync(() => licenceManager_TokenChanged(sender, e)); return; }
            //Library refesh automatically ShownConnectionDialog
            if (e.ChangeOrigin == ChangeOrigin.Internal)
                return;

            await UpdateIsLogged();
            await UpdateIsValidLicence();
            await UpdateIsStandAlone();
            // Passing true always shows the dialog after a non-internal token change, even when
            // the user is logged in with a valid licence.
            await UpdateShownConnectionDialog(true);
        }

        private async void licenceManager_LicenceChanged(object sender, LicenceChangedEventArgs e)
        {
            // Unlike a token change, a licence change does not force the dialog. It is hidden
            // again when all flags allow it and the remote check succeeds.
            if (!Dispatcher.CheckAccess()) { Dispatcher.InvokeAsync(() => licenceManager_LicenceChanged(sender, e)); return; }
            await UpdateIsLogged();
            await UpdateIsValidLicence();
            await UpdateIsStandAlone();
            await UpdateShownConnectionDialog();
        }

        /// <summary>
        /// Runs when the template part starts connecting. The login flag is brought up to date
        /// before deciding whether to sign in.
        /// </summary>
        private async void _licenceControl_InitializingConnection(object sender, EventArgs e)
        {
            //obligador de fer login si no estem logats
            await UpdateIsLogged();
            // Sign-in is requested only when the login test fails, and IsLogged is read again
            // afterwards because the sign-in may have changed it.
            // With no API key file the sign-in throws and the user stays signed out.
            if (!this.IsLogged)
                try { await LicenceManager.AuthenticateWithApiKeyAsync(); } catch { }

            //obligador de fer descàrrega de llicencia la primera vegada
            await UpdateIsValidLicence();
            // Read again after the licence check, so the download decision below uses the state
            // left by the sign-in attempt.
            await UpdateIsLogged();
            // A licence download is started only for a logged-in user without a valid licence;
            // Wait blocks the calling thread until the download ends; the download runs on the
            // thread pool, so it does not wait in turn for this blocked thread.
            if (this.IsLogged && !this.IsValidLicence)
            {
                Task.Run(() => LicenceManager.UpdateLicenceAsync()).Wait();
            }
        }

        /// <summary>
        /// Runs when the template part has finished connecting. The Status it reads comes from the
        /// part that raised the event.
        /// </summary>
        private async void _licenceControl_InitializedConnection(object sender, EventArgs e)
        {
            //només fem aquesta comprovació si hi ha hagut un error de connexió, pq la crida es pesada
            if (this._licenceControl.Status == Connecting.eStatus.ConnectionFailed)
            {
                //siusplau comprova que sigui stand alone
                if (LicenceManager.IsStandAloneToken)
                {
                    // For a standalone token after a failed connection, the manager's check runs
                    // and the panel then raises ReturnEvent itself.
                    await LicenceManager.VerifConnectionAsync(ChangeOrigin.User, true, true);
                    OnReturnEvent();
                }
            }


            // Whatever the branch above did, the login flag and the dialog are recomputed from the
            // manager's current state.
            await UpdateIsLogged();
            await UpdateShownConnectionDialog();
        }

        /// <summary>
        /// The dialog state is recomputed before listeners hear of the return, so they see the
        /// updated ShownConnectionDialog.
        /// </summary>
        private async void _licenceControl_ReturnEvent(object sender, EventArgs e)
        {
            await UpdateShownConnectionDialog();
            OnReturnEvent();
        }

        /// <summary>
        /// Forwards the part's quit unchanged, with the panel as sender.
        /// </summary>
        private void _licenceControl_QuitEvent(object sender, EventArgs e)
        {
            OnQuitEvent();
        }

        /// <summary>
        /// Raised when the template part returns and after the standalone check that follows a
        /// failed connection.
        /// </summary>
        public event EventHandler ReturnEvent;
        private void OnReturnEvent()
        {
            // Listeners receive the panel, not the template part, as sender.
            ReturnEvent?.Invoke(this, new EventArgs());
        }
        public event EventHandler QuitEvent;
        private void OnQuitEvent()
        {
            QuitEvent?.Invoke(this, new EventArgs());
        }
    }
}
