/*
 * Mirrors the state of an attached ILicenceManager into read-only dependency properties, chooses
 * which panel the template shows, and turns template commands into calls on the manager. Attaching
 * a manager subscribes to its change events, and each event queues a full refresh on the
 * dispatcher that recomputes the displayed values and then the shown panel. Commands that call the
 * manager pass through a Loading guard, clear old messages and await the manager, and a failed
 * answer becomes an exception that the command action maps to a message property. Three
 * control-side flags (account creation, reconnection, borrow) and two mode fields (web, file)
 * select the panel, and four of the five message properties clear themselves ten seconds after
 * being set. Commands and the login, password and e-mail parts only exist once OnApplyTemplate has
 * run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Core.Utils;
using Ixsato.Licence.Client.Infrastructure.Api;
using Ixsato.Licence.ClientServices.REST;
using Ixsato.Licence.ClientServices.REST.Common;
using Ixsato.Licence.Services.Models;
using Ixsato.UI.WPF;
using Ixsato.UI.WPF.Commands;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.UI.WPF.Controls
{
    public partial class LicenceControl : Control
    {
        #region Constructors

        public LicenceControl()
        {
            _lock = new object();
            // Each timer is created without a due time, so it stays idle until _startClearTimer
            // arms it. When it fires on a pool thread, the callback queues the clearing of its
            // message on the dispatcher, because dependency properties may only be set on the
            // control's thread.
            _clearExceptionCreateAccountMessage_Timer = new Timer(_ => Dispatcher.InvokeAsync(() => ExceptionCreateAccountMessage = null));
            _clearExceptionConnectionMessage_Timer = new Timer(_ => Dispatcher.InvokeAsync(() => ExceptionConnectionMessage = null));
            _clearExceptionDeconnectionMessage_Timer = new Timer(_ => Dispatcher.InvokeAsync(() => ExceptionDeconnectionMessage = null));
            _clearExceptionBorrowShareLicenceMessage_Timer = new Timer(_ => Dispatcher.InvokeAsync(() => ExceptionBorrowShareLicenceMessage = null));
        }
        #region Properties

        #region LicenceManager
        /// <summary>
        /// Replacing the manager runs _licenceManagerPropertyChanged, which unsubscribes from the
        /// old manager before subscribing to the new one, so events of a dropped manager no longer
        /// refresh this control.
        /// </summary>
        public ILicenceManager LicenceManager
        {
            get => (ILicenceManager)GetValue(LicenceManagerProperty);
            set => SetValue(LicenceManagerProperty, value);
        }
        private static void _licenceManagerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The as casts give null for a sender that is not a LicenceControl or a value of
            // another type, and the ?. then skips the call.
            if (e.OldValue != null)
                (d as LicenceControl)?._detachLicenceManager((e.OldValue as ILicenceManager));
            if (e.NewValue != null)
                (d as LicenceControl)?._attachLicenceManager((e.NewValue as ILicenceManager));
        }
        #endregion

        #region ShownPanel
        /// <summary>
        /// Set only by _updateShownPanel through the private key; the template reads it to choose
        /// the visible panel.
        /// </summary>
        public LicencePanelEnum ShownPanel
        {
            get => (LicencePanelEnum)GetValue(ShownPanelProperty);
            private set => SetValue(_shownPanelPropertyKey, value);
        }
        #endregion

        #region ShowCreatingAccountPanel
        public bool ShowCreatingAccountPanel
        {
            get => (bool)GetValue(ShowCreatingAccountPanelProperty);
            set => SetValue(ShowCreatingAccountPanelProperty, value);
        }
        /// <summary>
        /// async void because a dependency property callback cannot return a task;
        /// _updateShownPanel holds no await, so it completes within this call.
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
        /// <summary>
        /// Any change of the reconnection flag recomputes the shown panel, the same way as the
        /// account flag.
        /// </summary>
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
        /// <summary>
        /// Reentrancy guard shared by every command worker that calls the manager.
        /// </summary>
        public bool Loading
        {
            get => (bool)GetValue(LoadingProperty);
            private set => SetValue(_loadingPropertyKey, value);
        }
        /// <summary>
        /// Returns true only when this call flipped Loading from false to true; a second command
        /// started while one is running gets false and its worker skips its body. Loading is a
        /// dependency property, so the test and the set both happen on the control's thread.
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
        /// Returns true only when Loading was set. The workers write UnlockLoading() &amp;&amp;
        /// true so the result is true only if the guard was really held, and UnlockLoading()
        /// &amp;&amp; false to release and return false in one expression.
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
        /// <summary>
        /// Holds the login typed at connection time until the next refresh, where _updateLogin
        /// replaces it with the manager's login, or an empty string when no mode is chosen.
        /// </summary>
        public string Login
        {
            get => (string)GetValue(LoginProperty);
            private set => SetValue(LoginPropertyKey, value);
        }
        #endregion

        #region IsLogged
        /// <summary>
        /// Follows the manager's IsValidToken; a real change of value runs
        /// _isLoggedPropertyChanged, which moves the control to or from the disconnection panel.
        /// </summary>
        public bool IsLogged
        {
            get => (bool)GetValue(IsLoggedProperty);
            private set => SetValue(IsLoggedPropertyKey, value);
        }
        private static async void _isLoggedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Signing out, by the user or the manager, leaves the borrow panel.
            if (!(bool)e.NewValue) ((LicenceControl)d).ShowBorrowShareLicencePanel = false;
            // Setting the borrow flag to false runs its own panel update only when it was true,
            // since a dependency property callback fires only on a real change; this update covers
            // the case where the flag was already false.
            await ((LicenceControl)d)._updateShownPanel();
        }
        #endregion


        #region TokenExpirationDays
        /// <summary>
        /// Built by _updateTokenExpirationDays from the resource format; null when the manager has
        /// no token date.
        /// </summary>
        public string TokenExpirationDays
        {
            get => (string)GetValue(TokenExpirationDaysProperty);
            private set => SetValue(_tokenExpirationDaysPropertyKey, value);
        }
        #endregion


        #region IsValidLicence
        /// <summary>
        /// True when the manager reports a valid licence, then overridden by the borrow rule in
        /// _updateIsValidLicence.
        /// </summary>
        public bool IsValidLicence
        {
            get => (bool)GetValue(IsValidLicenceProperty);
            private set => SetValue(_isValidLicencePropertyKey, value);
        }
        #endregion

        #region LicenceType
        public LicenceType LicenceType
        {
            get => (LicenceType)GetValue(LicenceTypeProperty);
            private set => SetValue(_licenceTypePropertyKey, value);
        }
        #endregion

        #region IsBorrowShareLicence
        /// <summary>
        /// True exactly when the manager reports a borrowed shared licence that also has an expiry
        /// date.
        /// </summary>
        public bool IsBorrowShareLicence
        {
            get => (bool)GetValue(IsBorrowShareLicenceProperty);
            private set => SetValue(_isBorrowShareLicencePropertyKey, value);
        }
        #endregion

        #region IsTrialLicence
        /// <summary>
        /// Updated only in web mode; in file mode it keeps the value it last had.
        /// </summary>
        public bool IsTrialLicence
        {
            get => (bool)GetValue(IsTrialLicenceProperty);
            private set => SetValue(_isTrialLicencePropertyKey, value);
        }
        #endregion

        #region LicenceExpirationDate
        public string LicenceExpirationDate
        {
            get => (string)GetValue(LicenceExpirationDateProperty);
            private set => SetValue(_licenceExpirationDatePropertyKey, value);
        }
        #endregion

        #region LicenceExpirationDays
        /// <summary>
        /// On no expiry the date text becomes an empty string while this days text becomes null.
        /// </summary>
        public string LicenceExpirationDays
        {
            get => (string)GetValue(LicenceExpirationDaysProperty);
            private set => SetValue(_licenceExpirationDaysPropertyKey, value);
        }
        #endregion

        #region TrueLicenceExpirationDate
        /// <summary>
        /// Formatted as dd/MM/yyyy followed by a comma and a space, or empty when the manager gives
        /// no date.
        /// </summary>
        public string TrueLicenceExpirationDate
        {
            get => (string)GetValue(TrueLicenceExpirationDateProperty);
            private set => SetValue(_trueLicenceExpirationDatePropertyKey, value);
        }
        #endregion

        #region BorrowExpirationDateShareLicence    
        /// <summary>
        /// Two-way input for the borrow: _borrowShareLicence passes this date to the manager as the
        /// end of the borrow.
        /// </summary>
        public DateTime BorrowExpirationDateShareLicence
        {
            get => (DateTime)GetValue(BorrowExpirationDateShareLicenceProperty);
            set => SetValue(BorrowExpirationDateShareLicenceProperty, value);
        }
        /// <summary>
        /// Counts each change of the borrow date in
        /// _borrowExpirationDateShareLicencePropertyChangedCount; the Property test only passes for
        /// this property.
        /// </summary>
        private static void BorrowExpirationDateShareLicencePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LicenceControl licenceControl = (LicenceControl)d;
            if (e.Property == BorrowExpirationDateShareLicenceProperty)
                licenceControl._borrowExpirationDateShareLicencePropertyChangedCount++;
        }
        #endregion

        #region HardWareId
        /// <summary>
        /// Written only when the manager has a hardware id, so a previous id stays shown after the
        /// manager returns null.
        /// </summary>
        public string HardWareId
        {
            get => (string)GetValue(HardWareIdProperty);
            private set => SetValue(_hardWareIdPropertyKey, value);
        }
        #endregion
        #region StandAloneLicenceStatus
        /// <summary>
        /// Set only in file mode and not reset when the mode is left.
        /// </summary>
        public string StandAloneLicenceStatus
        {
            get => (string)GetValue(StandAloneLicenceStatusProperty);
            private set => SetValue(StandAloneLicenceStatusPropertyKey, value);
        }
        #endregion
        #region StandAloneLicenceExpiration
        public string StandAloneLicenceExpiration
        {
            get => (string)GetValue(StandAloneLicenceExpirationProperty);
            private set => SetValue(_standAloneLicenceExpirationPropertyKey, value);
        }
        #endregion

        #region ExceptionCreateAccountMessage
        /// <summary>
        /// The self-clearing messages set their value first and then arm their timer: a non-empty
        /// text restarts a single 10-second countdown, while null or empty leaves the timer as it
        /// is. When the timer fires it sets the property to null, which does not arm it again.
        /// </summary>
        public string ExceptionCreateAccountMessage
        {
            get => (string)GetValue(ExceptionCreateAccountMessageProperty);
            private set { SetValue(_exceptionCreateAccountMessagePropertyKey, value); _startClearTimer(_clearExceptionCreateAccountMessage_Timer, value); }
        }
        #endregion
        #region ExceptionConnectionMessage
        public string ExceptionConnectionMessage
        {
            get => (string)GetValue(ExceptionConnectionMessageProperty);
            private set { SetValue(_exceptionConnectionMessagePropertyKey, value); _startClearTimer(_clearExceptionConnectionMessage_Timer, value); }
        }
        #endregion


        #region ExceptionDeconnectionMessage
        public string ExceptionDeconnectionMessage
        {
            get => (string)GetValue(ExceptionDeconnectionMessageProperty);
            private set { SetValue(_exceptionDeconnectionMessagePropertyKey, value); _startClearTimer(_clearExceptionDeconnectionMessage_Timer, value); }
        }
        #endregion

        #region ExceptionLicenceMessage
        /// <summary>
        /// Unlike the other four messages this one has no timer; it stays until _clearMessage
        /// clears it or the next refresh rewrites it in _updateExceptionLicenceMessage.
        /// </summary>
        public string ExceptionLicenceMessage
        {
            get => (string)GetValue(ExceptionLicenceMessageProperty);
            private set => SetValue(_exceptionLicenceMessagePropertyKey, value);
        }
        #endregion

        #region ExceptionBorrowShareLicenceMessage
        public string ExceptionBorrowShareLicenceMessage
        {
            get => (string)GetValue(ExceptionBorrowShareLicenceMessageProperty);
            private set { SetValue(_exceptionBorrowShareLicenceMessagePropertyKey, value); _startClearTimer(_clearExceptionBorrowShareLicenceMessage_Timer, value); }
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
        /// <summary>
        /// ShowShopText, ShopURL and ShopText are public and settable, but _updateShop overwrites
        /// all three on every manager event.
        /// </summary>
        public bool ShowShopText
        {
            get => (bool)GetValue(ShowShopTextProperty);
            set => SetValue(ShowShopTextProperty, value);
        }
        #endregion

        #region ShopURL
        /// <summary>
        /// Opened by ShopLicence_Action; a null or empty address opens nothing.
        /// </summary>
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
        /// Each attach adds one handler to each change event of the manager, so every connection,
        /// token or licence change refreshes both the displayed values and the shop. The web or
        /// file mode starts from the manager's token, and a first refresh runs at once.
        /// </summary>
        private void _attachLicenceManager(ILicenceManager manager)
        {
            // The mode fields follow the manager's token kind at attach time, so a manager that
            // already holds a web or file token opens on that panel instead of the choice panel.
            if (manager != null)
            {
                _web = manager.IsWebToken;
                _standAlone = manager.IsStandAloneToken;
                manager.ConnectionEvent += _licenceManager_Changed;
                manager.DisconnectionEvent += _licenceManager_Changed;
                manager.AccessibleLicenceTypesChanged += _licenceManager_Changed;
                manager.TokenChanged += _licenceManager_Changed;
                manager.LicenceChanged += _licenceManager_Changed;
                // This first call behaves like an event: the refresh is queued on the dispatcher,
                // so the values update after the attach returns.
                _licenceManager_Changed(manager, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Removes exactly the five handlers that _attachLicenceManager added; the mode fields keep
        /// their values until the next attach.
        /// </summary>
        private void _detachLicenceManager(ILicenceManager manager)
        {
            if (manager != null)
            {
                manager.ConnectionEvent -= _licenceManager_Changed;
                manager.DisconnectionEvent -= _licenceManager_Changed;
                manager.AccessibleLicenceTypesChanged -= _licenceManager_Changed;
                manager.TokenChanged -= _licenceManager_Changed;
                manager.LicenceChanged -= _licenceManager_Changed;
            }
        }
        /// <summary>
        /// The manager raises its events on any thread, so the refresh is queued on the control's.
        /// </summary>
        private void _licenceManager_Changed(object sender, EventArgs e)
        {
            // Both workers are started without being awaited; _initializeAsync has no await, so
            // all its updates finish before _updateShop begins.
            Dispatcher.InvokeAsync(() => { _ = _initializeAsync(); _ = _updateShop(); });
        }
        #endregion

        #region UI state
        /// <summary>
        /// Web or file mode, chosen on the choice panel; the manager has no such state.
        /// </summary>
        private bool _web;
        /// <summary>
        /// With both false the ConnectionType choice panel is shown; with both true, file mode
        /// takes precedence in _updateShownPanel.
        /// </summary>
        private bool _standAlone;

        /// <summary>
        /// Path of the last licence file chosen, and the error of its load (null when it loaded).
        /// </summary>
        private string _fileLicencePath;
        /// <summary>
        /// Set by _chooseLicenceFile and turned into display text by
        /// _updateExceptionLicenceMessage; whether it is null also decides which messages
        /// _clearMessage clears without forceClear.
        /// </summary>
        private string _licenceExceptionMessage;

        /// <summary>
        /// Expiration date of the loaded licence, null when there is none (the manager gives MinValue).
        /// </summary>
        private DateTime? _licenceExpirationDate => LicenceManager == null || LicenceManager.LicenceExpirationDate == DateTime.MinValue ? null : LicenceManager.LicenceExpirationDate;

        /// <summary>
        /// Expiration date of the borrow, null when no shared licence is borrowed.
        /// </summary>
        private DateTime? _borrowExpirationDateShareLicence => LicenceManager?.IsBorrowShareLicence == true ? _licenceExpirationDate : null;

        /// <summary>
        /// Where the last connection attempt stands.
        /// </summary>
        public Connecting.eStatus Status { get; private set; }

        /// <summary>
        /// Raised before a connection attempt starts and after it ends.
        /// </summary>
        public event EventHandler InitializingConnection;
        public event EventHandler InitializedConnection;

        /// <summary>
        /// Raised by the return and quit commands; the window or panel that holds the control reacts.
        /// </summary>
        public event EventHandler ReturnEvent;
        public event EventHandler QuitEvent;

        /// <summary>
        /// A refused login or password: the sign-in exception, or HTTP 401 from the licence server.
        /// </summary>
        private static bool _isRefusedCredentials(Exception exception)
            => exception is AuthenticateException || exception is ApiUnauthorizedException || exception is ApiException { StatusCode: HttpStatusCode.Unauthorized };

        /// <summary>
        /// A failure of the licence server: the service exception, or HTTP 500 from it.
        /// </summary>
        private static bool _isServerError(Exception exception)
            => exception is ServiceErrorException || exception is ApiInternalServerErrorException || exception is ApiException { StatusCode: HttpStatusCode.InternalServerError };

        /// <summary>
        /// Starts the timer that clears a message shown on a panel.
        /// </summary>
        private static void _startClearTimer(Timer timer, string message)
        {
            // A due time with an infinite period makes a one-shot timer, and each Change replaces
            // the earlier countdown, so it fires once, 10 seconds after the latest non-empty
            // message.
            if (!string.IsNullOrEmpty(message))
                timer?.Change(TimeSpan.FromSeconds(10), Timeout.InfiniteTimeSpan);
        }
        #endregion



        #region Commands Behavior
        /// <summary>
        /// Sign-in worker. Returns true after a successful connection, false when the guard is
        /// already held or no login was typed; a refusal or failure of the manager is thrown for
        /// Connection_Action to map.
        /// </summary>
        private async Task<bool> _connection()
        {
            if(LockLoading())
            {
                // The three calls after the message clear refresh the shown panel from the current
                // flags; they reset the account and reconnection flags only when no manager is
                // attached.
                await _clearMessage();
                await _invalidCreateAccount();
                await _invalidReconnect();
                await _invalidPassword();
                // The login comes straight from the template part; without that part Login is
                // null.
                Login = _tbx_Login?.Text;
                // When TrimSafe gives null, the LoginNotFound message is shown and false is
                // returned after the guard is released, without calling the manager.
                if (Login.TrimSafe() == null)
                { ExceptionConnectionMessage = Controls.Resources.LoginNotFound; return UnlockLoading() && false ; }

                // The password is read from the PasswordBox only here and passed straight on, or
                // an empty string when the part is missing.
                var answer = await LicenceManager.ConnectionAsync(Login.TrimSafe(), _tbx_Password?.Password ?? string.Empty);
                if (!answer.SuccessfullyConnected)
                {
                    // A refused login or password is error code 1; any other failure keeps its own
                    // exception. The guard is released before either is thrown.
                    UnlockLoading();
                    if (_isRefusedCredentials(answer.Exception))
                        throw new LicenceExceptionConnection(1, answer.Exception);
                    throw answer.Exception;
                }

                // forceClear removes the account, connection, licence and borrow messages,
                // including those left by an earlier failed attempt; _clearMessage has no await,
                // so it completes before the guard is released.
                _ = _clearMessage(forceClear: true);
                return UnlockLoading() && true; 
            }
            return UnlockLoading() && false;
        }
        /// <summary>
        /// Sign-out worker with the same guard and result rules as _connection; failures are thrown
        /// as LicenceExceptionDeconnection.
        /// </summary>
        private async Task<bool> _deconnection()
        {
            if (LockLoading())
            {
                await _clearMessage();
                var answer = await LicenceManager.DisconnectAsync();
                if (!answer.SuccessfullyDisconnected)
                {
                    // A failure of the server is error code 2.
                    UnlockLoading();
                    // For example a service exception or an HTTP 500 becomes code 2, while any
                    // other exception becomes code 0.
                    throw new LicenceExceptionDeconnection(_isServerError(answer.Exception) ? 2 : 0, answer.Exception);
                }

                _ = _clearMessage( forceClear: true);
                return UnlockLoading() && true;
            }
            return UnlockLoading() && false;
        }
        /// <summary>
        /// Asks the manager for a fresh licence; failures are thrown as LicenceExceptionGetLicence
        /// for GetLicence_Action.
        /// </summary>
        private async Task<bool> _updateLicence()
        {
            if (LockLoading())
            {
                await _clearMessage();
                await _invalidCreateAccount();
                await _invalidReconnect();
                await _invalidPassword();
                var answer = await LicenceManager.UpdateLicenceAsync();
                if (!answer.SuccessfullyUpdated)
                {
                    // A borrowed licence file is not replaced (error code 4); a failure of the
                    // server is error code 2.
                    UnlockLoading();
                    // The borrow test comes first, so a borrowed licence gives code 4 even when
                    // the server failed; otherwise a server failure gives 2 and anything else 0.
                    throw new LicenceExceptionGetLicence(LicenceManager.IsBorrowShareLicence ? 4 : _isServerError(answer.Exception) ? 2 : 0, answer.Exception);
                }

                _ = _clearMessage( forceClear: true);
                return UnlockLoading() && true;
            }
            return UnlockLoading() && false;
        }
        /// <summary>
        /// Borrows the shared licence until the date in BorrowExpirationDateShareLicence; a refusal
        /// is thrown with the manager's own exception, unchanged.
        /// </summary>
        private async Task<bool> _borrowShareLicence()
        {
            if (LockLoading())
            {
                await _clearMessage();
                await _invalidCreateAccount();
                await _invalidReconnect();
                await _invalidPassword();
                var answer = await LicenceManager.BorrowShareLicenceAsync(BorrowExpirationDateShareLicence);
                if (!answer.SuccessfullyBorrow)
                {
                    UnlockLoading();
                    throw answer.Exception;
                }

                _ = _clearMessage( forceClear: true);
                return UnlockLoading() && true;
            }
            return UnlockLoading() && false;
        }
        /// <summary>
        /// Gives the borrowed licence back; on failure the manager's exception is thrown unchanged.
        /// </summary>
        private async Task<bool> _releaseBorrowShareLicence()
        {
            if (LockLoading())
            {
                await _clearMessage();
                await _invalidCreateAccount();
                await _invalidReconnect();
                await _invalidPassword();
                var answer = await LicenceManager.ReleaseBorrowShareLicenceAsync();
                if (!answer.SuccessfullyRelease)
                {
                    UnlockLoading();
                    throw answer.Exception;
                }

                _ = _clearMessage( forceClear: true);
                return UnlockLoading() && true;
            }
            return UnlockLoading() && false;
        }
        /// <summary>
        /// Creates an account for the trimmed trial e-mail; without the e-mail part the manager
        /// receives null.
        /// </summary>
        private async Task<bool> _createAccount()
        {
            if (LockLoading())
            {
                await _clearMessage();
                await _invalidCreateAccount();
                await _invalidReconnect();
                await _invalidPassword();
                var answer = await LicenceManager.CreateAccountAsync(_tbx_TrialEmail?.Text.TrimSafe());
                if (!answer.SuccessfullyCreateAccount)
                {
                    UnlockLoading();
                    throw answer.Exception;
                }

                _ = _clearMessage( forceClear: true);
                return UnlockLoading() && true;
            }
            return UnlockLoading() && false;
        }
        /// <summary>
        /// The mode is set before VerifConnectionAsync is awaited and the refresh runs after it, so
        /// the chosen panel reflects the manager's state after the check.
        /// </summary>
        private async Task _connectionWeb()
        {
            if(LicenceManager != null)
            {
                _web = true;
                _standAlone = false;
                await LicenceManager.VerifConnectionAsync();
                await _initializeAsync();
            }
        }
        /// <summary>
        /// File mode needs no server check; the refresh alone moves the view to the
        /// ConnectionStandAlone panel unless the user is logged in.
        /// </summary>
        private async Task _connectionStandAlone()
        {
            if (LicenceManager != null)
            {
                _web = false;
                _standAlone = true;
                await _initializeAsync();
            }
        }
        /// <summary>
        /// Clearing both modes sends the view back to the ConnectionType choice panel, unless
        /// IsLogged keeps the disconnection panel; the chosen file path and its load error are
        /// kept.
        /// </summary>
        private async Task _licenceFileBack()
        {
            if (LicenceManager != null)
            {
                _web = false;
                _standAlone = false;
                _ = _updateShownPanel();
            }
        }
        /// <summary>
        /// Same as _licenceFileBack: both modes are cleared and the choice panel is shown unless
        /// logged in.
        /// </summary>
        private async Task _licenceWebBack()
        {
            if (LicenceManager != null)
            {
                _web = false;
                _standAlone = false;
                _ = _updateShownPanel();
            }
        }
        /// <summary>
        /// The login is the manager's in either mode. With no mode set, the login is an
        /// empty string.
        /// </summary>
        private async Task _updateLogin()
        {
            if (_web)
                Login = LicenceManager.Login;
            else if(_standAlone)
                Login = LicenceManager.Login;
            else
                Login = "";
        }
        /// <summary>
        /// IsLogged follows the token alone, whatever the mode; a change of value triggers the
        /// borrow reset and panel update of _isLoggedPropertyChanged.
        /// </summary>
        private async Task _updateIsLogged()
        {
            IsLogged = LicenceManager.IsValidToken;
        }
        private async Task _updateTokenExpirationDays()
        {
            // MinValue means the manager has no token date. TimeSpan.Days drops the fraction
            // toward zero: an expiry 2.9 days ahead shows 2, one 10 hours past shows 0, and one
            // 1.5 days past shows -1.
            if ( LicenceManager != null && LicenceManager.TokenExpirationDate != DateTime.MinValue)
            {
                TokenExpirationDays = string.Format(Controls.Resources.TokenExpirationDays, (LicenceManager.TokenExpirationDate - DateTime.Now).Days);
            }
            else
                TokenExpirationDays = null;
        }
        /// <summary>
        /// A borrowed shared licence overrides the manager's state. It counts as valid exactly when
        /// a borrow expiry date is present.
        /// </summary>
        private async Task _updateIsValidLicence()
        {
            // Without a manager ?. gives null, which is not Valid, so the flag starts as false.
            if (LicenceManager?.LicenceState == LicenceState.Valid)
                IsValidLicence = true;
            else
                IsValidLicence = false;

            if (LicenceManager?.IsBorrowShareLicence == true)
                IsValidLicence = _borrowExpirationDateShareLicence != null;
        }
        private async Task _updateLicenceType()
        {
            LicenceType = LicenceManager.LicenceType;
        }
        /// <summary>
        /// Maps the kept load error by searching its message text: an access error becomes the
        /// file-in-use text, a missing file becomes the invalid-file text filled with the chosen
        /// path, and any other message is shown unchanged.
        /// </summary>
        private async Task _updateExceptionLicenceMessage()
        {
            if (_licenceExceptionMessage is null)
                ExceptionLicenceMessage = null;
            else if (_licenceExceptionMessage.Contains("Access to the path"))
                ExceptionLicenceMessage = Controls.Resources.ExceptionLicenceFileIsUsed;
            else if (_licenceExceptionMessage.Contains("Could not find file "))
            {
                ExceptionLicenceMessage = string.Format(Controls.Resources.ExceptionLicenceFileInvalid, _fileLicencePath);
            }
            else
                ExceptionLicenceMessage = _licenceExceptionMessage;
        }
        /// <summary>
        /// _borrowExpirationDateShareLicence is non-null only when the manager reports a borrow and
        /// has a real expiry, so a borrow without an expiry date reads as false here.
        /// </summary>
        private async Task _updateIsBorrowShareLicence()
        {
            if (_borrowExpirationDateShareLicence != null)
                IsBorrowShareLicence = true;
            else
                IsBorrowShareLicence = false;
        }

        private async Task _updateIsTrialLicence()
        {
            if (_web)
            {
                IsTrialLicence = LicenceManager.IsTrialLicence;
            }
        }
        /// <summary>
        /// The borrow branch formats the borrow expiry, not the licence expiry. It is still only
        /// reached when the licence expiry is not null.
        /// </summary>
        private async Task _updateLicenceExpirationDays()
        {
            if (_licenceExpirationDate is null)
            {
                LicenceExpirationDate = "";
                LicenceExpirationDays = null;
            }
            else
            {
                if (LicenceManager.IsBorrowShareLicence)
                {
                    LicenceExpirationDate = string.Format(Controls.Resources.LicenceExpirationDate, _borrowExpirationDateShareLicence == null ? "" : ((DateTime)_borrowExpirationDateShareLicence).ToString("dd/MM/yyyy"));
                    LicenceExpirationDays = string.Format(Controls.Resources.LicenceExpirationDays, _borrowExpirationDateShareLicence == null ? "" : ((DateTime)_borrowExpirationDateShareLicence - DateTime.Now).Days.ToString());
                }
                else
                {
                    // Example: with no borrow and an expiry 30.6 days ahead, the days text
                    // receives "30" and the date text receives the expiry as dd/MM/yyyy.
                    LicenceExpirationDate = string.Format(Controls.Resources.LicenceExpirationDate, _licenceExpirationDate == null ? "" : ((DateTime)_licenceExpirationDate).ToString("dd/MM/yyyy"));
                    LicenceExpirationDays = string.Format(Controls.Resources.LicenceExpirationDays, _licenceExpirationDate == null ? "" : ((DateTime)_licenceExpirationDate - DateTime.Now).Days.ToString());
                }
            }
        }

        private async Task _updateTrueLicenceExpirationDate()
        {
            // The ?. makes the null comparison true only when no manager is attached; MinValue
            // again stands for no date.
            if (LicenceManager?.TrueLicenceExpirationDate == null || LicenceManager.TrueLicenceExpirationDate == DateTime.MinValue)
                TrueLicenceExpirationDate = "";
            else
                TrueLicenceExpirationDate = String.Format("{0:dd/MM/yyyy}, ", ((DateTime)LicenceManager?.TrueLicenceExpirationDate));
        }
        private async Task _updateHardwareId()
        {
            if (LicenceManager?.LicenceHardwareId != null)
                HardWareId = LicenceManager?.LicenceHardwareId;
        }
        private async Task _updateStandAloneLicenceStatus()
        {
            if (LicenceManager != null)
            {
                if (_standAlone)
                    StandAloneLicenceStatus = Controls.Resources.Expiration;
            }
        }
        private async Task _updateStandAloneLicenceExpiration()
        {
            if (LicenceManager != null)
            {
                if (_standAlone)
                {
                    // In file mode: no expiry gives an empty text, the sentinel date below gives a
                    // fixed text, and any other date goes through ToRemainingText.
                    if (_licenceExpirationDate is null)
                        StandAloneLicenceExpiration = "";
                    else if (_licenceExpirationDate == Convert.ToDateTime("01/01/3000"))
                        StandAloneLicenceExpiration = "dans 3000";
                    else
                        StandAloneLicenceExpiration = _licenceExpirationDate.Value.ToRemainingText();
                }
            }
        }

        /// <summary>
        /// Cancelling the dialog leaves the chosen path unchanged. Any failure while building or
        /// showing the dialog is dropped. For an extension ".abc" the filter reads ".abc
        /// files|*.abc". A chosen file is loaded by the manager, and its load error kept.
        /// </summary>
        private async Task _chooseLicenceFile()
        {
            if (LicenceManager != null)
            {
                try
                {
                    // The resource holds the extension without its dot, which is added here.
                    string fileLicenceExtension = "." + Controls.Resources.licenceFileExtension;
                    Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                    // On the first choice _fileLicencePath is null; Path.GetDirectoryName and
                    // Path.GetFileName then return null, so no folder or name is preset.
                    openFileDialog.InitialDirectory = Path.GetDirectoryName(_fileLicencePath);
                    openFileDialog.FileName = Path.GetFileName(_fileLicencePath);
                    openFileDialog.DefaultExt = fileLicenceExtension;
                    openFileDialog.Filter = $"{fileLicenceExtension} files|*{fileLicenceExtension}";
                    if (openFileDialog.ShowDialog() == true)
                    {
                        // The path is kept before the load, so a file that fails to load is still
                        // offered in the next dialog and named in the invalid-file message.
                        _fileLicencePath = openFileDialog.FileName;
                        var answer = await LicenceManager.LoadLicenceFileAsync(_fileLicencePath);
                        // A failed answer without an exception also leaves null, which
                        // _updateExceptionLicenceMessage shows as no message.
                        _licenceExceptionMessage = answer.SuccessfullyLoaded ? null : answer.Exception?.Message;
                        await _initializeAsync();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Refreshes every displayed value from the manager. None of these workers awaits anything,
        /// so each one runs to completion before the next starts even though the tasks are
        /// discarded. The order therefore matters: the login state must be set before the shown
        /// panel is chosen, because the panel reads the control's own IsLogged.
        /// </summary>
        private async Task _initializeAsync()
        {
            // An exception in one of these workers is stored in its discarded task and does not
            // stop the ones after it.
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
            // A logged-in user sees the disconnection panel whatever the mode or flags; without a
            // manager and not logged in, the panel stays as it was.
            if (IsLogged == true)
            {
                ShownPanel = LicencePanelEnum.Deconnection;
            }
            else if (LicenceManager!=null)
            {
                if (_standAlone == true)
                    ShownPanel = LicencePanelEnum.ConnectionStandAlone;
                else if (_web == true)
                {
                    // Within web mode the sub-panels rank borrow, then account creation, then
                    // reconnection; for example with both the borrow and reconnection flags set,
                    // the borrow panel wins.
                    if (ShowBorrowShareLicencePanel == true)
                        ShownPanel = LicencePanelEnum.BorrowShareLicence;
                    else if (ShowCreatingAccountPanel == true)
                        ShownPanel = LicencePanelEnum.CreateAccount;
                    else if (Reconnecting == true)
                        ShownPanel = LicencePanelEnum.Reconnection;
                    else
                        ShownPanel = LicencePanelEnum.ConnectionWeb;
                }
                else
                    ShownPanel = LicencePanelEnum.ConnectionType;
            }
        }
        private async Task _invalidReconnect()
        {
            // Reconnecting is the control's own state; without a manager there is nothing to
            // reconnect to.
            if (LicenceManager == null)
                Reconnecting = false;
            _ = _updateShownPanel();
        }
        /// <summary>
        /// Only refreshes the shown panel from the current flags.
        /// </summary>
        private async Task _invalidPassword()
        {
            _ = _updateShownPanel();
        }
        private async Task _invalidCreateAccount()
        {
            // The account panel flag is the control's own state; without a manager no account
            // can be created.
            if (LicenceManager == null)
                ShowCreatingAccountPanel = false;
            _ = _updateShownPanel();
        }
        /// <summary>
        /// Without forceClear, the connection and account messages are cleared only when the
        /// manager reports an invalid token. The licence message is cleared only while a licence
        /// file error is held, and the borrow message only while none is. With no manager
        /// attached, LoginIsValid and the licence error both read as null, so only the borrow
        /// message is cleared.
        /// </summary>
        private async Task _clearMessage(bool forceClear = false)
        {
            // With no manager ?. yields null, which is not false, so the account and connection
            // messages stay unless forced.
            if (LicenceManager?.IsValidToken == false || forceClear == true)
            {
                ExceptionCreateAccountMessage = null;
                ExceptionConnectionMessage = null;
            }
            if (_licenceExceptionMessage != null || forceClear == true)
            {
                ExceptionLicenceMessage = null;
            }
            if (_licenceExceptionMessage == null || forceClear == true)
            {
                ExceptionBorrowShareLicenceMessage = null;
            }
        }
        /// <summary>
        /// File mode hides the shop text, while the address and text are copied from the manager in
        /// both modes; with no manager both become null, so ShopLicence_Action opens nothing.
        /// </summary>
        private async Task _updateShop()
        {
            if (_standAlone == true)
            {
                ShowShopText = false;
                ShopURL = LicenceManager?.ShopURL;
                ShopText = LicenceManager?.ShopText;
            }
            else
            {
                ShowShopText = true;
                ShopURL = LicenceManager?.ShopURL;
                ShopText = LicenceManager?.ShopText;
            }
        }
        #endregion

        #region Actions
        /// <summary>
        /// Adds nothing to the base behaviour; the manager is attached through the LicenceManager
        /// property, not here.
        /// </summary>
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
            // Each part is looked up by name and cast with as, so a template without it, or with
            // another control type there, leaves the field null.
            _tbx_Login = GetTemplateChild("PART_tbx_Login") as Ixsato.UI.WPF.Controls.TextBox;
            _tbx_Password = GetTemplateChild("PART_tbx_Password") as Ixsato.UI.WPF.Controls.PasswordBox;
            _tbx_TrialEmail = GetTemplateChild("PART_tbx_TrialEmail") as Ixsato.UI.WPF.Controls.TextBox;
            // The commands are created here, so they stay null until a template is applied, and
            // each new template replaces every command instance.
            this._initializeCommands();
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each command is stored in a read-only dependency property through its private key, so
        /// template bindings pick up the new instance; AsyncCommand wraps the actions that await
        /// work, DelegateCommand the rest.
        /// </summary>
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
            ReleaseBorrowShareLicence_Command = new AsyncCommand(ReleaseBorrowShareLicence_Action);
            BorrowShareLicence_Validate_Command = new AsyncCommand(BorrowShareLicence_Validate_Action);
            BorrowShareLicence_GoToCancel_Command = new DelegateCommand(BorrowShareLicence_GoToCancel_Action);
            CreateAccount_Command = new AsyncCommand(CreateAccount_Action);
            CreateAccountForTrial_GoToCancel_Command = new DelegateCommand(CreateAccountForTrial_GoToCancel_Action);
            Return_Command = new DelegateCommand(Return_Action);
            Quit_Command = new DelegateCommand(Quit_Action);
            Forgett_Command = new AsyncCommand(Forgett_Action);
            ShopLicence_Command = new DelegateCommand(ShopLicence_Action);
        }

        public ICommand ConnectionWeb_Command { get => (ICommand)GetValue(ConnectionWeb_CommandProperty); private set => SetValue(ConnectionWeb_CommandPropertyKey, value); }
        /// <summary>
        /// Fire and forget: the task of _connectionWeb is discarded, so an exception from
        /// VerifConnectionAsync stays in that task and is not reported by this control.
        /// </summary>
        public async void ConnectionWeb_Action(object parameter)
        {
            _ = _connectionWeb();
        }

        public ICommand ConnectionStandAlone_Command { get => (ICommand)GetValue(ConnectionStandAlone_CommandProperty); private set => SetValue(_connectionStandAlone_CommandPropertyKey, value); }
        public async void ConnectionStandAlone_Action(object parameter)
        {
            _ = _connectionStandAlone();
        }

        public ICommand Connection_Command { get => (ICommand)GetValue(Connection_CommandProperty); private set => SetValue(_connection_CommandPropertyKey, value); }
        public async void Connection_Action(object parameter)
        {
            // Status and the two events bracket the attempt, so a listener sees Connecting between
            // InitializingConnection and InitializedConnection.
            Status = Connecting.eStatus.Connecting;
            InitializingConnection?.Invoke(this, EventArgs.Empty);
            try
            {
                // A false result from _connection (guard held or empty login) maps to
                // ConnectionFailed.
                Status = await _connection() ? Connecting.eStatus.Connected : Connecting.eStatus.ConnectionFailed;
            }
            catch (LicenceExceptionConnection ex)
            {
                switch (ex.ErrorCode)
                {
                    // Code 1 is a refused login or password: the manager is signed out and the
                    // message names the login that was tried.
                    case 1:
                        await LicenceManager.DisconnectAsync();
                        ExceptionConnectionMessage = String.Format(Controls.Resources.PasswordInvalid, Login);
                        break;
                    // Other codes show no message; Status is still Connecting and becomes
                    // ConnectionFailed below.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // A sign-in the manager throws out (a login routed to ten-duke) ends the loading here.
                UnlockLoading();
                if (ex is LicenceExceptionConnection)
                {
                    ExceptionConnectionMessage = ((LicenceExceptionConnection)ex).Content;
                }
                else
                    ExceptionConnectionMessage = ex.Message;
            }
            // Only the exception paths leave Status at Connecting, since a normal return from the
            // try has already set it.
            if (Status == Connecting.eStatus.Connecting)
                Status = Connecting.eStatus.ConnectionFailed;
            InitializedConnection?.Invoke(this, EventArgs.Empty);
        }

        public ICommand CreateAccountForTrial_GoTo_Command { get => (ICommand)GetValue(CreateAccountForTrial_GoTo_CommandProperty); private set => SetValue(_createAccountForTrial_GoTo_CommandPropertyKey, value); }
        /// <summary>
        /// Setting the flag runs its callback, which recomputes the panel; without a manager the
        /// flag stays false but the messages are still cleared.
        /// </summary>
        public async void CreateAccountForTrial_GoTo_Action(object parameter)
        {
            if(LicenceManager!=null)
                ShowCreatingAccountPanel = true;
            await _clearMessage( forceClear: true);
        }

        public ICommand BorrowShareLicence_GoTo_Command { get => (ICommand)GetValue(BorrowShareLicence_GoTo_CommandProperty); private set => SetValue(_borrowShareLicence_GoTo_CommandPropertyKey, value); }
        public async void BorrowShareLicence_GoTo_Action(object parameter)
        {
            if (LicenceManager != null)
                ShowBorrowShareLicencePanel = true;
            await _clearMessage(forceClear: true);
        }

        public ICommand CancelReconnection_Command { get => (ICommand)GetValue(CancelReconnection_CommandProperty); private set => SetValue(_cancelReconnection_CommandPropertyKey, value); }
        /// <summary>
        /// Resets all three sub-panel flags of the control and then refreshes everything, which
        /// brings the user back to the plain web panel when web mode is active and not logged in.
        /// </summary>
        public async void CancelReconnection_Action(object parameter)
        {
            if (LicenceManager != null)
            {
                Reconnecting = false;
                ShowCreatingAccountPanel = false;
                ShowBorrowShareLicencePanel = false;
            }
            await _initializeAsync();
        }

        public ICommand LicenceWebBack_Command { get => (ICommand)GetValue(LicenceWebBack_CommandProperty); private set => SetValue(_licenceWebBack_CommandPropertyKey, value); }
        private async void LicenceWebBack_Action(object parameter)
        {
            _ = _licenceWebBack();
        }

        public ICommand LicenceFileBack_Command { get => (ICommand)GetValue(LicenceFileBack_CommandProperty); private set => SetValue(_licenceFileBack_CommandPropertyKey, value); }
        private async void _licenceFileBack_Action(object parameter)
        {
            _ = _licenceFileBack();
        }

        public ICommand CopyHardwareId_Command { get => (ICommand)GetValue(CopyHardwareId_CommandProperty); private set => SetValue(_copyHardwareId_CommandPropertyKey, value); }
        /// <summary>
        /// Copies the id to the system clipboard; with no id nothing is copied.
        /// </summary>
        private void CopyHardwareId_Action(object parameter)
        {
            if (HardWareId != null)
                Clipboard.SetText(HardWareId);
        }

        public ICommand ChooseLicenceFile_Command { get => (ICommand)GetValue(ChooseLicenceFile_CommandProperty); private set => SetValue(_chooseLicenceFile_CommandPropertyKey, value); }
        /// <summary>
        /// The dialog task is discarded; _chooseLicenceFile drops its own failures.
        /// </summary>
        public async void ChooseLicenceFile_Action(object parameter)
        {
            // On ouvre une fenêtre de sélection de fichier
            _ = _chooseLicenceFile();
        }

        public ICommand Reconnection_Command { get => (ICommand)GetValue(Reconnection_CommandProperty); private set => SetValue(_reconnection_CommandPropertyKey, value); }
        private async void Reconnection_Action(object parameter)
        {
            // The borrow and account flags are cleared even without a manager, because both
            // outrank reconnection in _updateShownPanel.
            ShowCreatingAccountPanel = false;
            ShowBorrowShareLicencePanel = false;
            if (LicenceManager != null)
                Reconnecting = true;
            await _initializeAsync();
        }

        public ICommand Deconnection_Command { get => (ICommand)GetValue(Deconnection_CommandProperty); private set => SetValue(_deconnection_CommandPropertyKey, value); }
        private async void Deconnection_Action(object parameter)
        {
            
            try
            {
                // Whether _deconnection returns true or false, the file path and login are cleared
                // next.
                await _deconnection();
                if (LicenceManager != null)
                    _fileLicencePath = null;
                // The null login lasts only until the refresh below, where _updateLogin writes the
                // manager's login or an empty string.
                Login = null;
            }
            catch (LicenceExceptionDeconnection ex)
            {
                // Error code 2 shows the support message filled with the manager's login;
                // other codes show the exception content.
                if (ex.ErrorCode == 2)
                    ExceptionDeconnectionMessage = String.Format(Controls.Resources.ContactSupportMessage, LicenceManager?.Login);
                else
                    ExceptionDeconnectionMessage = ex.Content;
            }
            catch (Exception ex)
            {
                // Any other exception shows its raw message, which clears itself after 10 seconds.
                ExceptionDeconnectionMessage = ex.Message;
            }

            // Runs on every path, success or error, so the panel and values follow the manager's
            // state after the attempt.
            await _initializeAsync();

        }

        public ICommand GetLicence_Command { get => (ICommand)GetValue(GetLicence_CommandProperty); private set => SetValue(_getLicence_CommandPropertyKey, value); }
        public async void GetLicence_Action(object parameter)
        {
            try
            {
                // This action starts no refresh of the displayed values itself.
                _ = await _updateLicence();
            }
            catch (LicenceExceptionGetLicence ex)
            {
                // Code 2 fills the support text with the manager's login and code 4 uses the
                // no-replace text. These texts have no timer but are replaced at the next refresh,
                // since _updateExceptionLicenceMessage rewrites this property from the file load
                // error.
                if (ex.ErrorCode == 2)
                    ExceptionLicenceMessage = String.Format(Controls.Resources.ContactSupportMessage, LicenceManager?.Login);
                else if (ex.ErrorCode == 4)
                    ExceptionLicenceMessage = Controls.Resources.BorrowShareLicenceFileNoReplace;
                else
                    ExceptionLicenceMessage = ex.Content;
            }
            catch (LicenceExceptionCreateLicence ex)
            {
                // Only code 5 gets a text, a fixed French message naming a missing tool; other
                // codes of this exception leave the message as it was.
                if (ex.ErrorCode == 5)
                    ExceptionLicenceMessage = @$"Le logiciel 'Ixsato.VAR.VDS.Licence.Tool.exe' n'a pas été trouvé";
            }
            catch (Exception ex)
            {
                ExceptionLicenceMessage = ex.Message;
            }
        }

        public ICommand ReleaseBorrowShareLicence_Command { get => (ICommand)GetValue(ReleaseBorrowShareLicence_CommandProperty); private set => SetValue(_releaseBorrowShareLicence_CommandPropertyKey, value); }
        public async void ReleaseBorrowShareLicence_Action(object parameter)
        {
            try
            {
                // Errors go to the licence message, not the borrow message, so they have no
                // 10-second timer.
                _ = await _releaseBorrowShareLicence();
            }
            catch (Exception ex)
            {
                ExceptionLicenceMessage = ex.Message;
            }
        }

        public ICommand BorrowShareLicence_Validate_Command { get => (ICommand)GetValue(BorrowShareLicence_Validate_CommandProperty); private set => SetValue(_borrowShareLicence_Validate_CommandPropertyKey, value); }
        /// <summary>
        /// Borrows until BorrowExpirationDateShareLicence; the borrow panel closes once it is done.
        /// </summary>
        public async void BorrowShareLicence_Validate_Action(object parameter)
        {
            try
            {
                // A false result (guard already held) keeps the panel open; an error goes to the
                // borrow message, which clears itself after 10 seconds.
                if (await _borrowShareLicence())
                    ShowBorrowShareLicencePanel = false;
            }
            catch (Exception ex)
            {
                ExceptionBorrowShareLicenceMessage = ex.Message;
            }
        }

        public ICommand BorrowShareLicence_GoToCancel_Command { get => (ICommand)GetValue(BorrowShareLicence_GoToCancel_CommandProperty); private set => SetValue(_borrowShareLicence_GoToCancel_CommandPropertyKey, value); }
        private async void BorrowShareLicence_GoToCancel_Action(object parameter)
        {
            // The flag's callback recomputes the panel before all messages are cleared.
            ShowBorrowShareLicencePanel = false;
            await _clearMessage(forceClear: true);
        }

        public ICommand CreateAccount_Command { get => (ICommand)GetValue(CreateAccount_CommandProperty); private set => SetValue(_createAccount_CommandPropertyKey, value); }
        /// <summary>
        /// Creates the trial account for the e-mail typed; the account panel closes once it is done.
        /// </summary>
        public async void CreateAccount_Action(object parameter)
        {
            try
            {
                if (await _createAccount())
                    ShowCreatingAccountPanel = false;
            }
            catch (Exception ex)
            {
                // The worker releases the guard before throwing a failed answer, so this call then
                // returns false and changes nothing; it matters when CreateAccountAsync itself
                // throws, which would leave Loading set.
                UnlockLoading();
                ExceptionCreateAccountMessage = ex.Message;
            }
        }

        public ICommand CreateAccountForTrial_GoToCancel_Command { get => (ICommand)GetValue(CreateAccountForTrial_GoToCancel_CommandProperty); private set => SetValue(_createAccountForTrial_GoToCancel_CommandPropertyKey, value); }
        private async void CreateAccountForTrial_GoToCancel_Action(object parameter)
        {
            // Leaving the account panel recomputes the panel through the flag's callback before
            // the messages are cleared.
            ShowCreatingAccountPanel = false;
            await _clearMessage(forceClear: true);
        }

        public ICommand Return_Command { get => (ICommand)GetValue(Return_CommandProperty); private set => SetValue(_return_CommandPropertyKey, value); }
        private void Return_Action(object parameter)
        {
            ReturnEvent?.Invoke(this, EventArgs.Empty);
        }

        public ICommand Quit_Command { get => (ICommand)GetValue(Quit_CommandProperty); private set => SetValue(_quit_CommandPropertyKey, value); }
        private void Quit_Action(object parameter)
        {
            QuitEvent?.Invoke(this, EventArgs.Empty);
        }

        public ICommand Forgett_Command { get => (ICommand)GetValue(Forgett_CommandProperty); private set => SetValue(_forgett_CommandPropertyKey, value); }
        /// <summary>
        /// Asks the server to send a new password to the login typed.
        /// </summary>
        public async void Forgett_Action(object parameter)
        {
            // A new client is built for each request from the shared hostname and disposed by the
            // using declaration when the try block ends, also on failure.
            try
            {
                // The licence server's address is the manager's setting (ApiConfiguration.Options).
                using AuthenticationClient client = new AuthenticationClient(new RestApiServiceOptions { Hostname = ApiConfiguration.Options.Hostname });
                // The login field is sent as the e-mail; without that part Email is null. A
                // successful request shows no message.
                await client.ForgotPasswordAsync(new ForgotPassword { Email = _tbx_Login?.Text.TrimSafe() });
            }
            catch (Exception ex)
            {
                // Errors use the connection message, which clears itself after 10 seconds.
                ExceptionConnectionMessage = ex.Message;
            }
        }

        public ICommand ShopLicence_Command { get => (ICommand)GetValue(ShopLicence_CommandProperty); private set => SetValue(_shopLicence_CommandPropertyKey, value); }
        /// <summary>
        /// Opens the shop in the user's browser; with no address nothing opens.
        /// </summary>
        private void ShopLicence_Action(object parameter)
        {
            // UseShellExecute lets the shell open the address with its default handler; on .NET
            // Core and later it defaults to false, and Process.Start with a URL then fails.
            if (!string.IsNullOrEmpty(ShopURL))
                Process.Start(new ProcessStartInfo(ShopURL) { UseShellExecute = true });
        }

        #endregion
    }
}
