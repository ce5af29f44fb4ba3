using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Security.Principal;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Enums;
using System.Windows.Input;

namespace Ixsato.Licence.UI.WPF.Controls
{
    /// <summary>
    /// Vue associé au contrôle de licence
    /// </summary>
    public partial class LicenceControl : System.Windows.Controls.Control
    {
        #region Contrôles

        /// <summary>
        /// Champ texte du login
        /// </summary>
        private Ixsato.UI.WPF.Controls.TextBox _tbx_Login;

        /// <summary>
        /// Champ texte du password
        /// </summary>
        private Ixsato.UI.WPF.Controls.PasswordBox _tbx_Password;

        /// <summary>
        /// Champ texte de l'email
        /// </summary>
        private Ixsato.UI.WPF.Controls.TextBox _tbx_TrialEmail;
        #endregion

        #region Fields

        /// <summary>
        /// Compte à rebours du clean des logs pour l'interface creation de compte
        /// </summary>
        private readonly Timer _clearExceptionCreateAccountMessage_Timer;

        /// <summary>
        /// Compte à rebours du clean des logs pour l'interface connexion
        /// </summary>
        private readonly Timer _clearExceptionConnectionMessage_Timer;

        /// <summary>
        /// Compte à rebours du clean des logs pour l'interface de reconnexion
        /// </summary>
        private readonly Timer _clearExceptionDeconnectionMessage_Timer;

        /// <summary>
        /// Compte à rebours du clean des logs pour l'interface d'emprunt de licence
        /// </summary>
        private readonly Timer _clearExceptionBorrowShareLicenceMessage_Timer;

        /// <summary>
        /// Objet de verrouillage
        /// </summary>
        private readonly object _lock;
        #endregion

        #region Dependency Properties

        // Licence manager de licence pour la connexion
        // The default is null, so the control starts without a manager. The changed callback
        // fires only when the value actually changes, so assigning the same manager again does
        // not run it.
        public static readonly DependencyProperty LicenceManagerProperty = DependencyProperty.Register(nameof(LicenceManager), typeof(ILicenceManager), typeof(LicenceControl), new PropertyMetadata(null, _licenceManagerPropertyChanged));


        // Indique la page affichée 
        // The panel starts as Invalid until code holding the private key picks one. Templates
        // should treat Invalid as "nothing chosen yet".
        private static readonly DependencyPropertyKey _shownPanelPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ShownPanel),
            typeof(LicencePanelEnum), typeof(LicenceControl),
            new FrameworkPropertyMetadata(LicencePanelEnum.Invalid));
        /// <summary>
        /// Indique la page affichée 
        /// </summary>
        // The public field must come from the key just registered above. Only code that holds
        // the key can call SetValue, while bindings and GetValue use this public field.
        public static readonly DependencyProperty ShownPanelProperty = _shownPanelPropertyKey.DependencyProperty;

        /// <summary>
        /// Indique si nous ajoutons un compte Trial
        /// </summary>
        // This is a settable flag, so the callback can switch panels whether the change comes
        // from a binding or from code. Setting it to the value it already has does not call
        // the callback.
        public static DependencyProperty ShowCreatingAccountPanelProperty = DependencyProperty.Register(nameof(ShowCreatingAccountPanel), typeof(bool), typeof(LicenceControl), new PropertyMetadata(false, _showCreatingAccountPanelPropertyChanged));

        /// <summary>
        /// Mode reconnexion
        /// </summary>
        // Same rule as the flag above: the callback runs only on a real false/true change.
        public static DependencyProperty ReconnectingProperty = DependencyProperty.Register(nameof(Reconnecting), typeof(bool), typeof(LicenceControl), new PropertyMetadata(false, (s, e) =>
        {
            _reconnectingPropertyChanged(s, e);
            // Focus only when the login box exists and is visible: the callback can fire before
            // the template is applied, when _tbx_Login is still null, and Focus on a hidden
            // element would not move the caret. The callback runs on every change of Reconnecting,
            // both to true and to false, so the login box also takes focus when reconnection mode
            // is left while it is visible.
            if (s is LicenceControl lc && lc._tbx_Login != null && lc._tbx_Login.IsVisible)
                lc._tbx_Login.Focus();
        }));

        /// <summary>
        /// Indique si nous empruntons une licence
        /// </summary>
        // Same rule as the flags above: the callback fires only when the value changes.
        public static DependencyProperty ShowBorrowShareLicencePanelProperty = DependencyProperty.Register(nameof(ShowBorrowShareLicencePanel), typeof(bool), typeof(LicenceControl), new PropertyMetadata(false, _showBorrowShareLicencePanelPropertyChanged));

        // Indique que nous sommes en cours de chargement
        // Loading can be set only through the key. Templates can bind to it to show progress
        // while a call is running.
        private static readonly DependencyPropertyKey _loadingPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Loading),
            typeof(bool), typeof(LicenceControl),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Indique que nous sommes en cours de chargement
        /// </summary>
        private static readonly DependencyProperty LoadingProperty = _loadingPropertyKey.DependencyProperty;

        // Login
        private static DependencyPropertyKey LoginPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Login),
            typeof(string), typeof(LicenceControl),
            new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Read-only from outside: only code holding LoginPropertyKey can set the value, through
        /// SetValue with the key. Bindings and styles can read it but cannot write it. The default
        /// is null, not an empty string, so the view must cope with no login at all.
        /// </summary>
        public static readonly DependencyProperty LoginProperty = LoginPropertyKey.DependencyProperty;

        // Indique que l'utilisateur est connectée
        // The callback runs only when code holding this key changes the value. Callers can
        // read IsLogged but cannot set it.
        private static DependencyPropertyKey IsLoggedPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(IsLogged),
            typeof(bool), typeof(LicenceControl),
            new FrameworkPropertyMetadata(false, _isLoggedPropertyChanged));
        /// <summary>
        /// False by default, so a new control always starts in the signed-out state until code
        /// holding the key sets it.
        /// </summary>
        public static readonly DependencyProperty IsLoggedProperty = IsLoggedPropertyKey.DependencyProperty;

        // Nombre de jours avant l'expiration du jeton de connexion
        // The expiry values below are held as strings, so formatting happens before they are
        // set here and templates show them as given.
        private static DependencyPropertyKey _tokenExpirationDaysPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(TokenExpirationDays),
            typeof(string), typeof(LicenceControl),
            new FrameworkPropertyMetadata(null));
        /// <summary>
        /// The formatted count of days; null (the default) while the manager gives none. Check
        /// IsLogged before trusting this value.
        /// </summary>
        public static readonly DependencyProperty TokenExpirationDaysProperty = _tokenExpirationDaysPropertyKey.DependencyProperty;

        // Indique que l'utilisateur dispose d'une licence valide
        private static DependencyPropertyKey _isValidLicencePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(IsValidLicence),
            typeof(bool), typeof(LicenceControl),
            new FrameworkPropertyMetadata(false));
        /// <summary>
        /// False until the control sets it through its private key. A consumer cannot force a valid
        /// licence by binding to it.
        /// </summary>
        public static readonly DependencyProperty IsValidLicenceProperty = _isValidLicencePropertyKey.DependencyProperty;

        // Indique le type de licence de l'utilisateur
        private static DependencyPropertyKey _licenceTypePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(LicenceType),
            typeof(LicenceType), typeof(LicenceControl),
            new FrameworkPropertyMetadata(LicenceType.None));
        /// <summary>
        /// The default is LicenceType.None, so nothing has to be null-checked before a
        /// licence has been read.
        /// </summary>
        public static readonly DependencyProperty LicenceTypeProperty = _licenceTypePropertyKey.DependencyProperty;

        // Indique que l'utilisateur est en train d'emprunter une licence
        private static DependencyPropertyKey _isBorrowShareLicencePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(IsBorrowShareLicence),
            typeof(bool), typeof(LicenceControl),
            new FrameworkPropertyMetadata(false));
        /// <summary>
        /// Tells whether a shared licence is currently borrowed. ShowBorrowShareLicencePanel is a
        /// different flag: it only says whether the borrow screen is shown.
        /// </summary>
        public static readonly DependencyProperty IsBorrowShareLicenceProperty = _isBorrowShareLicencePropertyKey.DependencyProperty;

        // Indique que l'utilisateur est en mode trial
        private static DependencyPropertyKey _isTrialLicencePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(IsTrialLicence),
            typeof(bool), typeof(LicenceControl),
            new FrameworkPropertyMetadata(false));
        /// <summary>
        /// False by default. Only code holding the key can switch the control into trial mode.
        /// </summary>
        public static readonly DependencyProperty IsTrialLicenceProperty = _isTrialLicencePropertyKey.DependencyProperty;

        // Indique la date d'expiration de la licence de l'utilisateur
        private static DependencyPropertyKey _licenceExpirationDatePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(LicenceExpirationDate),
            typeof(string), typeof(LicenceControl),
            new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// The formatted date; an empty string is the "not set" value here, so the view has to
        /// treat it as "no date" and not as a real expiration.
        /// </summary>
        public static readonly DependencyProperty LicenceExpirationDateProperty = _licenceExpirationDatePropertyKey.DependencyProperty;

        // Indique le nombre de date d'expiration de la licence de l'utilisateur
        private static DependencyPropertyKey _licenceExpirationDaysPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(LicenceExpirationDays),
            typeof(string), typeof(LicenceControl),
            new FrameworkPropertyMetadata(null, BorrowExpirationDateShareLicencePropertyChanged));
        /// <summary>
        /// A string, with null as the default, so the view can tell "no expiration known" apart
        /// from a count of days. Changes go through BorrowExpirationDateShareLicencePropertyChanged, the same static callback as
        /// BorrowExpirationDateShareLicence, so that callback has to check which property raised
        /// it.
        /// </summary>
        public static readonly DependencyProperty LicenceExpirationDaysProperty = _licenceExpirationDaysPropertyKey.DependencyProperty;

        // Indique la raeelle date d'expiration de l'utilisateur en excluant l'emprunt d'une licence
        // This is registered separately from LicenceExpirationDate, so the two can hold
        // different text. Each has its own key.
        private static DependencyPropertyKey _trueLicenceExpirationDatePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(TrueLicenceExpirationDate),
            typeof(string), typeof(LicenceControl),
            new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// Kept apart from LicenceExpirationDate so that a borrowed licence does not hide the date
        /// the user's own licence runs out. Both use an empty string when no date is set.
        /// </summary>
        public static readonly DependencyProperty TrueLicenceExpirationDateProperty = _trueLicenceExpirationDatePropertyKey.DependencyProperty;

        // Indique la date d'expiration de la licence empruntée par l'utilisateur
        // This is writable, unlike the other licence values, so a date can be entered from
        // outside. The default is default(DateTime), which is DateTime.MinValue, so the
        // callback should not read an unset date as a real borrow limit.
        public static readonly DependencyProperty BorrowExpirationDateShareLicenceProperty =
                DependencyProperty.Register(nameof(BorrowExpirationDateShareLicence), typeof(DateTime), typeof(LicenceControl), new FrameworkPropertyMetadata(default(DateTime), BorrowExpirationDateShareLicencePropertyChanged));
        /// <summary>
        /// Counts how many times the borrow expiration date has changed. It is an instance field,
        /// so each control keeps its own count even though the property metadata and its
        /// callback are shared by every instance. It starts at zero for a new
        /// control.
        /// </summary>
        private int _borrowExpirationDateShareLicencePropertyChangedCount = 0;

        // Code HardwareId de l'utilisateur
        private static readonly DependencyPropertyKey _hardWareIdPropertyKey =
        DependencyProperty.RegisterReadOnly(nameof(HardWareId),
            typeof(string), typeof(LicenceControl),
            new FrameworkPropertyMetadata(null));
        /// <summary>
        /// The default is null until the machine identifier is read. A copy command working from
        /// this value has to handle null.
        /// </summary>
        public static readonly DependencyProperty HardWareIdProperty = _hardWareIdPropertyKey.DependencyProperty;

        // Status de la licence dans le mode StandAlone
        // The status is text for display, set only through this key and empty until a
        // standalone licence is read.
        private static DependencyPropertyKey StandAloneLicenceStatusPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(StandAloneLicenceStatus),
            typeof(string), typeof(LicenceControl),
            new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// The status text; it starts empty, so the view can tell that no licence file has
        /// been loaded yet apart from a load that failed.
        /// </summary>
        public static readonly DependencyProperty StandAloneLicenceStatusProperty = StandAloneLicenceStatusPropertyKey.DependencyProperty;

        // Date d'expiration de la licence dans le mode StandAlone
        private static DependencyPropertyKey _standAloneLicenceExpirationPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(StandAloneLicenceExpiration),
            typeof(string), typeof(LicenceControl),
            new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// An empty string means no standalone licence has been loaded.
        /// </summary>
        public static readonly DependencyProperty StandAloneLicenceExpirationProperty = _standAloneLicenceExpirationPropertyKey.DependencyProperty;

        // Message sur l'état de la connection sur l'écran creer un compte
        // The error messages below each start empty. Templates can hide a message while it is
        // empty, and code should reset it to empty to clear an earlier error.
        private static DependencyPropertyKey _exceptionCreateAccountMessagePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ExceptionCreateAccountMessage),
            typeof(string), typeof(LicenceControl),
            new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// Starts as an empty string, not null, so bindings always get text. The matching timer
        /// clears this message some time after it is shown.
        /// </summary>
        public static readonly DependencyProperty ExceptionCreateAccountMessageProperty = _exceptionCreateAccountMessagePropertyKey.DependencyProperty;

        // Message sur l'état de la connection sur l'écran de connexion
        private static DependencyPropertyKey _exceptionConnectionMessagePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ExceptionConnectionMessage),
            typeof(string), typeof(LicenceControl),
            new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// Starts as an empty string. _clearExceptionConnectionMessage_Timer clears it some time
        /// after an error has been shown.
        /// </summary>
        public static readonly DependencyProperty ExceptionConnectionMessageProperty = _exceptionConnectionMessagePropertyKey.DependencyProperty;

        // Message sur l'état de connection pour se deconnecter
        private static DependencyPropertyKey _exceptionDeconnectionMessagePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ExceptionDeconnectionMessage),
            typeof(string), typeof(LicenceControl),
            new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// Starts as an empty string. _clearExceptionDeconnectionMessage_Timer clears it, and it is
        /// shown on the reconnection screen.
        /// </summary>
        public static readonly DependencyProperty ExceptionDeconnectionMessageProperty = _exceptionDeconnectionMessagePropertyKey.DependencyProperty;

        // Message sur l'état de connection sur l'écran de Licence Ask
        private static DependencyPropertyKey _exceptionLicenceMessagePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ExceptionLicenceMessage),
            typeof(string), typeof(LicenceControl),
            new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// Starts as an empty string. No clearing timer is declared for this message, unlike the
        /// other four, so nothing in this class clears it on a timer.
        /// </summary>
        public static readonly DependencyProperty ExceptionLicenceMessageProperty = _exceptionLicenceMessagePropertyKey.DependencyProperty;

        // Message sur l'état de connection lors de l'emprunt d'une licence
        private static DependencyPropertyKey _exceptionBorrowShareLicenceMessagePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ExceptionBorrowShareLicenceMessage),
            typeof(string), typeof(LicenceControl),
            new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// Starts as an empty string. _clearExceptionBorrowShareLicenceMessage_Timer clears it.
        /// </summary>
        public static readonly DependencyProperty ExceptionBorrowShareLicenceMessageProperty = _exceptionBorrowShareLicenceMessagePropertyKey.DependencyProperty;

        // Nom de l'application
        // No metadata is given here, so the default is null rather than string.Empty as on the
        // other text properties. Bindings must cope with a null name.
        public static readonly DependencyProperty AppNameProperty = DependencyProperty.Register(nameof(AppName), typeof(string), typeof(LicenceControl));

        // Indique si le lien de la boutique doit être affiché
        public static DependencyProperty ShowShopTextProperty = DependencyProperty.Register(nameof(ShowShopText), typeof(bool), typeof(LicenceControl), new PropertyMetadata(true));

        // URL de la boutique
        public static readonly DependencyProperty ShopURLProperty = DependencyProperty.Register(nameof(ShopURL), typeof(string), typeof(LicenceControl));

        // Texte personnalisé pour accéder à la boutique
        public static readonly DependencyProperty ShopTextProperty = DependencyProperty.Register(nameof(ShopText), typeof(string), typeof(LicenceControl));

        // Commande de connexion
        // Each command is read-only and starts null, so command bindings stay inert until an
        // instance assigns them through the key.
        private static readonly DependencyPropertyKey ConnectionWeb_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ConnectionWeb_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// The Journal option keeps this value in the navigation journal when the control is hosted
        /// in a page. Its type is ICommand, like every command here.
        /// </summary>
        public static readonly DependencyProperty ConnectionWeb_CommandProperty = ConnectionWeb_CommandPropertyKey.DependencyProperty;

        // Commande de connexion en mode StandAlone
        private static readonly DependencyPropertyKey _connectionStandAlone_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ConnectionStandAlone_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Its type is ICommand, like ConnectionWeb_Command.
        /// </summary>
        public static readonly DependencyProperty ConnectionStandAlone_CommandProperty = _connectionStandAlone_CommandPropertyKey.DependencyProperty;

        // Commande de connexion pour Trial, StandAlone, Licence Web et File
        private static readonly DependencyPropertyKey _connection_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Connection_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// One command serves every connection mode: trial, standalone, web licence and licence
        /// file. Its default is null until a command object is assigned through the key.
        /// </summary>
        public static readonly DependencyProperty Connection_CommandProperty = _connection_CommandPropertyKey.DependencyProperty;

        // Commande d'acces à l'écran pour la création d'un compte
        private static readonly DependencyPropertyKey _createAccountForTrial_GoTo_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(CreateAccountForTrial_GoTo_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until a command object is assigned through the private key. Every ICommand
        /// property below follows the same rule.
        /// </summary>
        public static readonly DependencyProperty CreateAccountForTrial_GoTo_CommandProperty = _createAccountForTrial_GoTo_CommandPropertyKey.DependencyProperty;

        // Commande d'annulation de la reconnexion pour le mode web
        private static readonly DependencyPropertyKey _cancelReconnection_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(CancelReconnection_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// The key is registered under the name of its CLR property, like every other command key.
        /// XAML bindings and property-change notifications see that registered name, so renaming
        /// either member changes what bindings have to target.
        /// </summary>
        public static readonly DependencyProperty CancelReconnection_CommandProperty = _cancelReconnection_CommandPropertyKey.DependencyProperty;

        // Commande de retour vers le mode web
        private static readonly DependencyPropertyKey _licenceWebBack_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(LicenceWebBack_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// The command object itself is stored, read-only, and it is journalled, like the other
        /// commands here.
        /// </summary>
        public static readonly DependencyProperty LicenceWebBack_CommandProperty = _licenceWebBack_CommandPropertyKey.DependencyProperty;

        // Commande de retour vers le mode fichier
        private static readonly DependencyPropertyKey _licenceFileBack_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(LicenceFileBack_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty LicenceFileBack_CommandProperty = _licenceFileBack_CommandPropertyKey.DependencyProperty;

        // Commande de copie du HardwareId
        private static readonly DependencyPropertyKey _copyHardwareId_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(CopyHardwareId_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty CopyHardwareId_CommandProperty = _copyHardwareId_CommandPropertyKey.DependencyProperty;

        // Commande de choix du fichier de licence
        private static readonly DependencyPropertyKey _chooseLicenceFile_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ChooseLicenceFile_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty ChooseLicenceFile_CommandProperty = _chooseLicenceFile_CommandPropertyKey.DependencyProperty;

        // Commande pour se reconnecter
        private static readonly DependencyPropertyKey _reconnection_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Reconnection_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty Reconnection_CommandProperty = _reconnection_CommandPropertyKey.DependencyProperty;

        // Commande pour se deconnecter
        private static readonly DependencyPropertyKey _deconnection_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Deconnection_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty Deconnection_CommandProperty = _deconnection_CommandPropertyKey.DependencyProperty;

        // Commande de validation d'emprunt d'une licence
        private static readonly DependencyPropertyKey _getLicence_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(GetLicence_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty GetLicence_CommandProperty = _getLicence_CommandPropertyKey.DependencyProperty;

        // Commande d'accès à la page permettant d'emprunter une licence
        private static readonly DependencyPropertyKey _borrowShareLicence_GoTo_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(BorrowShareLicence_GoTo_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty BorrowShareLicence_GoTo_CommandProperty = _borrowShareLicence_GoTo_CommandPropertyKey.DependencyProperty;

        // Commande d'acces pour annuler la demande d'emprunt de licence
        private static readonly DependencyPropertyKey _releaseBorrowShareLicence_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ReleaseBorrowShareLicence_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty ReleaseBorrowShareLicence_CommandProperty = _releaseBorrowShareLicence_CommandPropertyKey.DependencyProperty;

        // Commande d'emprunt de la licence
        private static readonly DependencyPropertyKey _borrowShareLicence_Validate_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(BorrowShareLicence_Validate_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty BorrowShareLicence_Validate_CommandProperty = _borrowShareLicence_Validate_CommandPropertyKey.DependencyProperty;

        // Commande d'acces pour annuler l'emprunt d'une licence
        private static readonly DependencyPropertyKey _borrowShareLicence_GoToCancel_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(BorrowShareLicence_GoToCancel_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty BorrowShareLicence_GoToCancel_CommandProperty = _borrowShareLicence_GoToCancel_CommandPropertyKey.DependencyProperty;

        // Commande pour créer un compte Trial
        private static readonly DependencyPropertyKey _createAccount_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(CreateAccount_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty CreateAccount_CommandProperty = _createAccount_CommandPropertyKey.DependencyProperty;

        // Commande pour annuler la création d'un compte Trial
        private static readonly DependencyPropertyKey _createAccountForTrial_GoToCancel_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(CreateAccountForTrial_GoToCancel_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty CreateAccountForTrial_GoToCancel_CommandProperty = _createAccountForTrial_GoToCancel_CommandPropertyKey.DependencyProperty;

        // Commande de retour de l'interface
        private static readonly DependencyPropertyKey _return_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Return_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty Return_CommandProperty = _return_CommandPropertyKey.DependencyProperty;

        // Commande pour quitter le logiciel
        private static readonly DependencyPropertyKey _quit_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Quit_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty Quit_CommandProperty = _quit_CommandPropertyKey.DependencyProperty;

        // Commande pour réinitialiser l'utilisateur
        private static readonly DependencyPropertyKey _forgett_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Forgett_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty Forgett_CommandProperty = _forgett_CommandPropertyKey.DependencyProperty;

        // Commande pour accéder à la boutique
        private static readonly DependencyPropertyKey _shopLicence_CommandPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ShopLicence_Command),
            typeof(ICommand), typeof(LicenceControl),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.Journal));
        /// <summary>
        /// Null until it is assigned. Whether the shop link is shown is controlled by ShowShopText,
        /// which defaults to true.
        /// </summary>
        public static readonly DependencyProperty ShopLicence_CommandProperty = _shopLicence_CommandPropertyKey.DependencyProperty;

        #endregion
    }
}
