/*
 * Holds one client's licence session: the injected services and stores, the current token, the
 * licence state and the events raised when these change. Token facts come from properties that
 * fall back to neutral values when no token is held. Licence facts come from loading the stored
 * licence and then asking the validator, which keeps the licence it last loaded. Events are raised
 * on thread-pool tasks, so handlers run outside the raising call. One monitor object is offered to
 * callers through Lock, EnterLock and ExitLock, and a separate semaphore lets one holder at a time
 * register hardware.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixsato.Licence.Client.Application.Helpers;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Events;
using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.Shared
{
    public partial class LicenceSession
    {
        /// <summary>
        /// Monitor object behind Lock, Lock&lt;T&gt;, EnterLock and ExitLock. The state changes
        /// below don't take it on their own, so a caller that needs several of them to act as one
        /// step wraps them in one of those.
        /// </summary>
        private readonly object _lock = new object();
        private readonly IAuthenticationService _authService;
        private readonly ILicenceApiService _licenceApi;
        private readonly IOrderApiService _orderApi;
        private readonly IUserApiService _userApi;
        private readonly ITokenStorage _tokenStorage;
        private readonly ILicenceStorage _licenceStorage;
        private readonly IApiKeyStorage _apiKeyStorage;
        private readonly ILicenceValidator _validator;
        private readonly ILicenceLogger _logger;
        private readonly ILicenceFileParser _licenceFileParser;
        private readonly int _appId;
        private readonly string _shopUrl;
        private readonly string _shopText;
        private readonly string _licensedItem;

        /// <summary>
        /// Mutable session facts that outside code sets through the public properties below; the
        /// constructor leaves them at their defaults.
        /// </summary>
        private string _auth0AccessToken;
        private string _apiSessionId;
        private string _auth0Email;
        private bool _useApiKey;
        /// <summary>
        /// Lower bound for the clock in ExpirationMatch: a reading earlier than this, beyond the
        /// tolerance, fails the check.
        /// </summary>
        private DateTime _lastCheckLicence;
        private TimeSpan _timeBetweenCheckLicence;
        /// <summary>
        /// Initial and maximum count of one, so only one holder at a time, and it can be awaited
        /// with WaitAsync. It is exposed through RegisterHardwareLock and is not taken anywhere in
        /// this class.
        /// </summary>
        private readonly SemaphoreSlim _registerHardwareLock = new SemaphoreSlim(1, 1);
        
        /// <summary>
        /// Starts as NotLoaded and is reset to it by InvalidateToken and InvalidateLicence. The
        /// Update and Unload methods read it back after validating.
        /// </summary>
        private LicenceState _licenceState = LicenceState.NotLoaded;
        /// <summary>
        /// Holds one None entry rather than being empty, so GetSystemState still prints a type.
        /// InvalidateToken restores this same one-entry value.
        /// </summary>
        private LicenceType[] _accessibleLicenceTypes = { LicenceType.None };

        /// <summary>
        /// Stores each dependency as given, without null checks; licensedItem defaults to an empty
        /// string.
        /// </summary>
        public LicenceSession(
            IAuthenticationService authService,
            ILicenceApiService licenceApi,
            IOrderApiService orderApi,
            IUserApiService userApi,
            ITokenStorage tokenStorage,
            ILicenceStorage licenceStorage,
            IApiKeyStorage apiKeyStorage,
            ILicenceValidator validator,
            ILicenceLogger logger,
            ILicenceFileParser licenceFileParser,
            int appId,
            string shopUrl,
            string shopText,
            string licensedItem = "")
        {
            _authService = authService;
            _licenceApi = licenceApi;
            _orderApi = orderApi;
            _userApi = userApi;
            _tokenStorage = tokenStorage;
            _licenceStorage = licenceStorage;
            _apiKeyStorage = apiKeyStorage;
            _validator = validator;
            _logger = logger;
            _licenceFileParser = licenceFileParser;
            _appId = appId;
            _shopUrl = shopUrl;
            _shopText = shopText;
            _licensedItem = licensedItem;
        }

        /// <summary>
        /// Null means no token is held; every token-derived property below checks for this first.
        /// </summary>
        public Token Token { get; private set; }
        public IAuthenticationService AuthService => _authService;
        public ILicenceApiService LicenceApi => _licenceApi;
        public IOrderApiService OrderApi => _orderApi;
        public IUserApiService UserApi => _userApi;
        public ITokenStorage TokenStorage => _tokenStorage;
        public ILicenceStorage LicenceStorage => _licenceStorage;
        public IApiKeyStorage ApiKeyStorage => _apiKeyStorage;
        public ILicenceValidator Validator => _validator;
        public ILicenceLogger Logger => _logger;
        public ILicenceFileParser LicenceFileParser => _licenceFileParser;
        public int AppId => _appId;
        public string ShopUrl => _shopUrl;
        public string ShopText => _shopText;
        public string LicensedItem => _licensedItem;
        public string Auth0AccessToken { get => _auth0AccessToken; set => _auth0AccessToken = value;}
        public string ApiSessionId { get => _apiSessionId; set => _apiSessionId = value; }
        public string Auth0Email { get => _auth0Email; set => _auth0Email = value; }
        public bool UseApiKey { get => _useApiKey; set => _useApiKey = value; }

        public string Login => Token != null ? Token.UserMail : "";
        /// <summary>
        /// Without a token this is one day before the moment of the call, so it is always in the
        /// past. For example, a call at noon returns noon of the day before.
        /// </summary>
        public DateTime TokenExpirationDate => Token != null ? Token.ExpirationDate : DateTime.Now.AddDays(-1);
        public TokenState TokenState => Token != null ? Token.State : TokenState.None;
        public TokenType TokenType => Token != null ? Token.Type : TokenType.None;

        public LicenceType[] AccessibleLicenceTypes { get => _accessibleLicenceTypes; set => _accessibleLicenceTypes = value; }
        public LicenceType LicenceType => Token != null ? Token.LicenceType : LicenceType.None;

        public bool IsBorrowShareLicence => Token != null ? Token.IsBorrowShareLicence : false;
        public bool IsTrialLicence => Token != null ? Token.LicenceType == LicenceType.Trial : false;
        /// <summary>
        /// Same value as Login: the token's mail, or empty when there is no token.
        /// </summary>
        public string UserId => Login;

        public bool IsStandAloneToken => Token != null ? Token.Type == TokenType.StandAlone : false;
        public bool IsWebToken => Token != null ? Token.Type == TokenType.Web : false;
        public bool IsValidToken => Token != null ? Token.State == TokenState.Valid : false;

        /// <summary>
        /// MinValue when there is no token, so any comparison with a real date treats the licence
        /// as ended.
        /// </summary>
        public DateTime LicenceExpirationDate => Token != null ? Token.LicenceExpirationDate : DateTime.MinValue;
        public DateTime TrueLicenceExpirationDate => Token != null ? Token.TrueLicenceExpirationDate : DateTime.MinValue;
        /// <summary>
        /// The token only gates this; the id itself comes from the stored licence through the
        /// validator, and is empty if loading fails.
        /// </summary>
        public string LicenceHardwareId => Token != null ? SafeGetHardwareId() : string.Empty;
        public LicenceState LicenceState => _licenceState;
        public DateTime LastCheckLicence { get => _lastCheckLicence; set => _lastCheckLicence = value; }
        public TimeSpan TimeBetweenCheckLicence { get => _timeBetweenCheckLicence; set => _timeBetweenCheckLicence = value; }
        public SemaphoreSlim RegisterHardwareLock => _registerHardwareLock;

        /// <summary>
        /// NeutralFlag when there is no token or the token is a borrow/share licence. Any other
        /// token gives InvalidFlag.
        /// </summary>
        public int FeatureCode
        {
            get
            {
                if (Token == null || Token.IsBorrowShareLicence)
                    return GlobalConstants.NeutralFlag;
                else
                    return GlobalConstants.InvalidFlag;
            }
        }

        public event EventHandler<ConnectionEventArgs> ConnectionEvent;
        public event EventHandler<DisconnectionEventArgs> DisconnectionEvent;
        public event EventHandler<AccessibleLicenceTypesEventArgs> AccessibleLicenceTypesChanged;
        public event EventHandler<TokenChangedEventArgs> TokenChanged;
        public event EventHandler<LicenceChangedEventArgs> LicenceChanged;

        /// <summary>
        /// Returns at once; the handler runs on a pool task. The event field is read inside the
        /// lambda, so the handlers attached when the task runs are the ones called. An exception in
        /// a handler stays in the task and is not seen here. Two raises may run in either order.
        /// </summary>
        public void RaiseConnectionEvent(ConnectionEventArgs args)
        {
            Task.Run(() => ConnectionEvent?.Invoke(this, args));
        }

        public void RaiseDisconnectionEvent(DisconnectionEventArgs args)
        {
            Task.Run(() => DisconnectionEvent?.Invoke(this, args));
        }

        public void RaiseAccessibleLicenceTypesChanged(AccessibleLicenceTypesEventArgs args)
        {
            Task.Run(() => AccessibleLicenceTypesChanged?.Invoke(this, args));
        }

        public void RaiseTokenChanged(TokenChangedEventArgs args)
        {
            Task.Run(() => TokenChanged?.Invoke(this, args));
        }

        public void RaiseLicenceChanged(LicenceChangedEventArgs args)
        {
            Task.Run(() => LicenceChanged?.Invoke(this, args));
        }

        /// <summary>
        /// The lock statement releases the monitor even if the action throws. The monitor is
        /// re-entrant, so a nested Lock on the same thread does not deadlock.
        /// </summary>
        public void Lock(Action action)
        {
            lock (_lock)
            {
                action();
            }
        }

        public T Lock<T>(Func<T> func)
        {
            lock (_lock)
            {
                return func();
            }
        }

        /// <summary>
        /// EnterLock and ExitLock must be paired on the same thread. ExitLock without a matching
        /// enter throws SynchronizationLockException.
        /// </summary>
        public void EnterLock() => Monitor.Enter(_lock);

        public void ExitLock() => Monitor.Exit(_lock);

        /// <summary>
        /// Drops the token and resets the licence state and the accessible types to their initial
        /// values. With autoSave, the now-null token is also saved. No event is raised.
        /// </summary>
        public void InvalidateToken(bool autoSave = true)
        {
            Token = null;
            _licenceState = LicenceState.NotLoaded;
            _accessibleLicenceTypes = new LicenceType[] { LicenceType.None };

            if (autoSave)
            {
                SaveToken();
            }
        }

        /// <summary>
        /// Only marks the licence as not loaded; the stored licence and the token are left as they
        /// are.
        /// </summary>
        public void InvalidateLicence(ChangeOrigin changeOrigin, bool autoSave = true)
        {
            _licenceState = LicenceState.NotLoaded;
        }

        /// <summary>
        /// With no stored licence, validation is skipped and the state comes back unchanged.
        /// </summary>
        public LicenceState UpdateLicence(ChangeOrigin changeOrigin)
        {
            var licence = LoadLicence();

            if (licence != null)
            {
                ExecuteValidate(licence, forceUpdate: true);
            }

            return _licenceState;
        }

        public LicenceState UnloadLicence(ChangeOrigin changeOrigin)
        {
            // An empty licence is written first, so storage and the in-memory state agree. A later
            // Load then finds no licence, not the old one.
            StoreLicence(new Domain.Models.Licence());
            // The token no longer tells the type and the end of a licence.
            if (Token != null)
            {
                Token.LicenceType = LicenceType.None;
                // The chained assignment sets both dates to MinValue.
                Token.LicenceExpirationDate = Token.TrueLicenceExpirationDate = DateTime.MinValue;
            }
            // forceUpdate makes the empty licence be validated again even if the state would
            // otherwise be kept, so the returned state reflects the unload.
            ExecuteValidate(new Domain.Models.Licence(), forceUpdate: true);
            return _licenceState;
        }

        public LicenceState UpdateLicenceState(ChangeOrigin changeOrigin)
        {
            var licence = LoadLicence();
            // Unlike UpdateLicence, this passes the licence on even when it is null, and without
            // forceUpdate.
            ExecuteValidate(licence);
            return _licenceState;
        }

        public void UpdateToken(ChangeOrigin changeOrigin)
        {
            // Takes whatever token storage holds now; IsConnectedFromFileToken follows whether
            // that was non-null.
            Token = _tokenStorage.Token;
            IsConnectedFromFileToken = Token != null;
        }

        public bool TryGetCustomField(string customFieldName, out string value)
        {
            // The value stays empty when no licence is stored; otherwise the validator sets it.
            value = string.Empty;

            var licence = LoadLicence();

            if (licence == null)
            {
                return false;
            }

            // The lookup is the validator's, on the licence LoadLicence left loaded.
            return _validator.TryGetKeyValue(customFieldName, out value);
        }

        /// <summary>
        /// Builds one line per session fact. Several getters load the licence, such as
        /// LicenceHardwareId. ProductCodes prints the enum values, while the last line prints
        /// AccessibleProduct names for the same array.
        /// </summary>
        public string GetSystemState()
        {
            return $"SessionId: {ApiSessionId}\n" +
                $"Email: {Auth0Email}\n" +
                $"Login: {Login}\n" +
                $"UseApiKey: {UseApiKey}\n" +
                $"LicenceState: {LicenceState}\n" +
                $"TokenState: {TokenState}\n" +
                $"LicenceType: {LicenceType}\n" +
                $"ExpirationDate: {LicenceExpirationDate}\n" +
                $"HardwareId: {LicenceHardwareId}\n" +
                $"ProductCodes: {string.Join(", ", AccessibleLicenceTypes)}\n" +
                $"ShopUrl: {ShopUrl}\n" +
                $"FeatureCode: {FeatureCode}\n" +
                $"LicensedItem: {LicensedItem}\n" +
                $"LastCheckLicence: {LastCheckLicence}\n" +
                $"TimeBetweenCheckLicence: {TimeBetweenCheckLicence}\n" +
                $"IsTrialLicence: {IsTrialLicence}\n" +
                $"IsBorrowShareLicence: {IsBorrowShareLicence}\n" +
                $"IsStandAloneToken: {IsStandAloneToken}\n" +
                $"IsWebToken: {IsWebToken}\n" +
                $"IsValidToken: {IsValidToken}\n" +
                $"Accessible licence types: {string.Join(", ", _accessibleLicenceTypes.Select(t => new AccessibleProduct(t).Name))}\n";
        }

        #region Private methods

        /// <summary>
        /// Any exception from loading or from the validator is logged and counts as no match.
        /// </summary>
        private bool LicenceMatch()
        {
            try
            {
                var licence = LoadLicence();
                // LoadLicence leaves the stored licence loaded in the validator, which tells whether
                // it is licensed.
                var isValid = licence != null && _validator.IsLicensed;
                return isValid;
            }
            catch (Exception ex)
            {
                _logger.Error($"LicenceSession.LicenceMatch. {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// When no licence loads, the licence id is empty, so this matches only if the validator's
        /// current id is also empty.
        /// </summary>
        private bool HardwareMatch()
        {
            var licenceHardwareId = SafeGetHardwareId();
            var currentHardwareId = _validator.GetHardwareId();
            return licenceHardwareId == currentHardwareId;
        }

        private bool ExpirationMatch()
        {
            var licenceExpirationDate = SafeGetExpiration();
            // The licence must not have expired, and the clock must not be set back before the last
            // check; the tolerance lets small clock differences pass.
            var now = DateTime.Now;
            // With a tolerance of T seconds, a licence ending at 10:00:00 still matches until
            // 10:00:00 plus T. If the last check was at 09:00:00, a clock reading up to T seconds
            // before that still passes.
            var tokenValidationResult = now.AddSeconds(-GlobalConstants.TolerancyInSeconds) <= licenceExpirationDate &&
                                        now.AddSeconds(GlobalConstants.TolerancyInSeconds) >= LastCheckLicence;
            return tokenValidationResult;
        }

        /// <summary>
        /// Returns an empty string when no licence loads or loading throws; the exception is
        /// logged.
        /// </summary>
        private string SafeGetHardwareId()
        {
            try
            {
                var licence = LoadLicence();
                return licence != null ? _validator.LicenceHardwareId : string.Empty;
            }
            catch (Exception ex)
            {
                _logger.Error($"LicenceSession.SafeGetHardwareId. {ex.Message}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Falls back to EarliestDate both when no licence loads and when loading throws; the
        /// exception is logged.
        /// </summary>
        private DateTime SafeGetExpiration()
        {
            try
            {
                var licence = LoadLicence();
                return licence != null ? _validator.ExpirationDate : GlobalConstants.EarliestDate;
            }
            catch (Exception ex)
            {
                _logger.Error($"LicenceSession.SafeGetExpiration. {ex.Message}");
                return GlobalConstants.EarliestDate;
            }
        }

        #endregion
    }
}
