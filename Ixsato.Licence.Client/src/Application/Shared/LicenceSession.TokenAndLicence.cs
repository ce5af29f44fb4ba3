using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Helpers;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Application.Protocols;
using Ixsato.Licence.Client.Application.UseCases.UpdateLicence;
using Ixsato.Licence.Client.Application.UseCases.ValidateLicence;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Events;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Domain.Protocol;
using Ixsato.Licence.Client.Infrastructure.Networking.Http;
using Ixsato.Licence.Client.Presentation.Util;
using Newtonsoft.Json;

namespace Ixsato.Licence.Client.Application.Shared
{
    public partial class LicenceSession : IDisposable
    {
        /// <summary>
        /// Upper bound for each use case CheckSessionState runs from synchronous code.
        /// </summary>
        private static readonly TimeSpan SessionCheckTimeout = TimeSpan.FromSeconds(10);

        private string? _apiKey;
        private bool _isReconnect;
        private ServerProtocol? _serverProtocol;
        private PathProvider? _pathProvider;

        /// <summary>
        /// The host's settings; its FileRoot names the data folder. Null leaves the library's own
        /// folder.
        /// </summary>
        public ILicenceConfiguration? Configuration { get; set; }

        /// <summary>
        /// The browser sign-in services, handed on by the licence manager. A session without them
        /// cannot sign in through the browser.
        /// </summary>
        public IMigrationConfigProvider? MigrationConfigProvider { get; set; }
        public IAuth0Service? Auth0Service { get; set; }
        public ILoginSessionsApiService? LoginSessionsApiService { get; set; }
        public ICredentialStorage? CredentialStorage { get; set; }

        /// <summary>
        /// The API key the session signed in with; null for any other sign-in. UseApiKey follows it.
        /// </summary>
        public string? ApiKey
        {
            get => _apiKey;
            set
            {
                _apiKey = value;
                _useApiKey = value != null;
            }
        }

        /// <summary>
        /// The licence stored for this application, as the validator reads it; null when none is
        /// stored.
        /// </summary>
        public Domain.Models.Licence? Licence => LoadLicence();

        public ServerProtocol ServerProtocol => _serverProtocol ??= new ServerProtocol(this);
        public PathProvider PathProvider => _pathProvider ??= new PathProvider(this);

        /// <summary>
        /// Connection state kept between the connection checks and the licence validation, which
        /// grants a grace period from LastConnectionBreakDateTime.
        /// </summary>
        public bool IsOffline { get; set; }
        public bool HasRecentlyLostConnection { get; set; }
        public DateTime LastConnectionBreakDateTime { get; set; } = DateTime.MinValue;
        public DateTime LastLicenceUpdate { get; set; } = DateTime.MinValue;
        public DateTimeOffset LastDynamicLicenceUpdate { get; set; } = DateTimeOffset.MinValue;
        public bool HasUsedSharedLicenceInThisSession { get; set; }

        /// <summary>
        /// True while the token was taken up from the token file rather than from a sign-in.
        /// </summary>
        public bool IsConnectedFromFileToken { get; private set; }

        /// <summary>
        /// True when the migration settings route this user to ten-duke, as the ten-duke service
        /// tells.
        /// </summary>
        public bool IsTenDukeRoutedUser(string email)
        {
            return MigrationConfigProvider is { } migrationConfig && new TenDukeService(migrationConfig).IsTenDukeRoutedUser(email, _appId);
        }

        #region Token

        /// <summary>
        /// State of a token just handed out by the licence server: valid until it expires.
        /// </summary>
        public TokenState GetTokenState(Token token, ChangeOrigin changeOrigin)
        {
            if (token == null)
            {
                return TokenState.NotConnected;
            }

            return token.ExpirationDate < DateTime.Now ? TokenState.BadToken : TokenState.Valid;
        }

        /// <summary>
        /// The session's token and its state as the use cases read it: a token the server accepted
        /// (stored as Valid) reads as Online while the connection holds and as Locked once the
        /// connection was lost; every other state reads as stored. With disableHardwareIds, a
        /// machine whose hardware id cannot be read gets its hardware ids disabled on the token.
        /// </summary>
        /// <exception cref="TokenNotSetException">The session holds no token.</exception>
        public TokenState GetTokenState(out Token token, bool disableHardwareIds = false)
        {
            token = RequireToken();
            if (token.Attributes.HardwareId == null)
            {
                FillToken(token);
            }

            if (disableHardwareIds && string.IsNullOrEmpty(token.Attributes.HardwareId))
            {
                token.IsHardwareIdsDisabled = true;
            }

            if (token.ExpirationDate < DateTime.Now)
            {
                return TokenState.BadToken;
            }

            if (token.State != TokenState.Valid)
            {
                return token.State;
            }

            return HasRecentlyLostConnection ? TokenState.Locked : TokenState.Online;
        }

        /// <summary>
        /// Takes a token in memory; TokenChangedAsync stores it.
        /// </summary>
        public void SetTemporaryToken(Token token, TokenState tokenState)
        {
            _isReconnect = Token != null;
            token.State = tokenState;
            Token = token;
            IsConnectedFromFileToken = false;
        }

        /// <summary>
        /// Takes a changed token and stores it.
        /// </summary>
        public void SetToken(Token token)
        {
            Token = token;
            SaveToken();
        }

        /// <summary>
        /// Stores the session's token (none after a reset) and tells the listeners: TokenChanged
        /// with the given state, then Connection while a token is held, else Disconnection.
        /// </summary>
        public async Task TokenChangedAsync(Token token, TokenState tokenState, ChangeOrigin changeOrigin)
        {
            await Task.Run(SaveToken);

            RaiseTokenChanged(new TokenChangedEventArgs(changeOrigin, tokenState));
            if (Token != null)
            {
                RaiseConnectionEvent(new ConnectionEventArgs(Token.State.CanOperate(), _isReconnect));
            }
            else
            {
                RaiseDisconnectionEvent(new DisconnectionEventArgs(true));
            }
        }

        /// <summary>
        /// Ends the session: token, licence state and licence types go back to their defaults, the
        /// cleared token is stored, and the browser sign-in is forgotten.
        /// </summary>
        public void Reset()
        {
            InvalidateToken();
            ApiSessionId = null!;
            Auth0AccessToken = null!;
            Auth0Email = null!;
            IsConnectedFromFileToken = false;
            HasUsedSharedLicenceInThisSession = false;
        }

        /// <summary>
        /// Hardware attributes with no hardware id, which ask the hardware check for the registered
        /// ones.
        /// </summary>
        public HardwareAttributes BuildEmptyAttributes()
        {
            return new HardwareAttributes();
        }

        /// <summary>
        /// Fills the token's hardware attributes with this machine's hardware id and returns them.
        /// </summary>
        public HardwareAttributes FillToken(Token token)
        {
            token.Attributes.HardwareId = _validator.GetHardwareId();
            return token.Attributes;
        }

        /// <summary>
        /// Checks hardware attributes against this machine and against the hardware the token's
        /// licence is bound to. Empty attributes ask for the registered ones, which come back in
        /// AttributesTransmitted. Until the server's protocol is verified, it is verified first.
        /// </summary>
        public async Task<ValidateHardwareAnswer> CheckHardwareIdAsync(HardwareAttributes attributes)
        {
            if (!ServerProtocol.IsServerProtocolVerified && !(await ServerProtocol.AskServerProtocolVersionAsync()).ProtocolVersionVerificationSuccess)
            {
                return new ValidateHardwareAnswer(ValidateHardwareAnswer.HardwareRegistrationStatus.SERVER_PROTOCOL_VERIFICATION_FAILED, attributes, attributes);
            }

            var machine = _validator.GetHardwareId();
            var registered = string.IsNullOrEmpty(LicenceHardwareId) ? null : LicenceHardwareId;
            var transmitted = string.IsNullOrEmpty(attributes?.HardwareId)
                ? new HardwareAttributes { HardwareId = registered ?? machine }
                : attributes;

            var status = transmitted.HardwareId == machine && (registered == null || registered == machine)
                ? ValidateHardwareAnswer.HardwareRegistrationStatus.OK
                : ValidateHardwareAnswer.HardwareRegistrationStatus.DEVICE_CONFIGURATION_HARDWARE_ID_MISSMATCH;

            return new ValidateHardwareAnswer(status, new HardwareAttributes { HardwareId = registered ?? transmitted.HardwareId }, transmitted);
        }

        /// <summary>
        /// Asks the licence server whether the session's token, or else the stored one, is still
        /// valid; false when it says no or cannot be reached. A token it accepts is valid; a
        /// refusal is thrown.
        /// </summary>
        /// <exception cref="TokenNotSetException">The session holds no token.</exception>
        public async Task<bool> PingServerAsync()
        {
            TakeUpStoredToken();
            var token = RequireToken();
            try
            {
                if (!await _authService.ValidateTokenAsync(token))
                {
                    return false;
                }

                token.State = TokenState.Valid;
                return true;
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or TimeoutException)
            {
                _logger.Warn("LicenceSession.PingServerAsync", ex);
                return false;
            }
        }

        #endregion

        #region Licence

        /// <summary>
        /// The licence the update and validation work on (Licence.Current).
        /// </summary>
        public Domain.Models.Licence? GetLicenceFromCache()
        {
            return Domain.Models.Licence.Current;
        }

        public void SetLicenceInCache(Domain.Models.Licence? licence)
        {
            Domain.Models.Licence.Current = licence;
        }

        /// <summary>
        /// The borrowed shared licence in the licence folder, if any.
        /// </summary>
        public (string Path, Domain.Models.Licence Licence)? GetBorrowedLicenceFile()
        {
            return ServerProtocol.GetLicenceFilesFromLocalDir()
                .Select(file => ((string Path, Domain.Models.Licence Licence)?)file)
                .FirstOrDefault(file => file!.Value.Licence.Source == LicenceSource.Shared);
        }

        /// <summary>
        /// Makes an entitled licence the token user's licence of the order.
        /// </summary>
        public Domain.Models.Licence CreateLicence(Token token, Domain.Models.Licence licence, OrderData order)
        {
            licence.UserId = token.UserId;
            licence.Order = order;
            licence.SerialNo = order.SerialNo;
            return licence;
        }

        /// <summary>
        /// Reads a licence's values through the validator, which keeps it loaded. The licence's
        /// custom fields Type and RelativeMass give its type and relative mass.
        /// </summary>
        public Domain.Models.Licence ReadLicence(byte[] buffer, LicenceSource source)
        {
            _validator.LoadLicense(buffer);
            return new Domain.Models.Licence
            {
                Buffer = buffer,
                Source = source,
                HardwareId = _validator.LicenceHardwareId,
                ExpirationDate = _validator.ExpirationDate,
                Type = _validator.TryGetKeyValue("Type", out var type) && Enum.TryParse(type, out LicenceType licenceType) ? licenceType : LicenceType.None,
                RelativeMass = _validator.TryGetKeyValue("RelativeMass", out var mass) && int.TryParse(mass, out var relativeMass) ? relativeMass : null
            };
        }

        /// <summary>
        /// Writes the licence to the licence folder, stores it as the application's licence, takes
        /// it in the cache and validates it.
        /// </summary>
        public void SaveLicence(Domain.Models.Licence licence)
        {
            File.WriteAllText(licence.GetLicencePath(PathProvider.LicenceDirectoryPath), JsonConvert.SerializeObject(licence));
            // The token tells the type and the end of the licence it now holds.
            if (Token != null)
            {
                Token.LicenceType = licence.Type;
                Token.LicenceExpirationDate = Token.TrueLicenceExpirationDate = licence.ExpirationDate;
            }
            StoreLicence(licence);
            SetLicenceInCache(licence);
            UpdateLicence(ChangeOrigin.Internal);
        }

        /// <summary>
        /// Loads the entry of a licence file as the application's licence (none clears it) and
        /// tells the listeners.
        /// </summary>
        public void SetLicenceDetails(ApplicationLicenceEntry? entry)
        {
            if (entry == null)
            {
                UnloadLicence(ChangeOrigin.File);
            }
            else
            {
                var licence = ReadLicence(entry.Licence, LicenceSource.LocalFile);
                licence.UserId = entry.UserId;
                licence.IsStatic = true;
                SaveLicence(licence);
            }

            RaiseLicenceChanged(new LicenceChangedEventArgs(ChangeOrigin.File, _licenceState));
        }

        /// <summary>
        /// Checks the stored licence.
        /// </summary>
        /// <exception cref="LicenceNotFoundException">No licence is stored.</exception>
        /// <exception cref="InvalidLicenceException">The licence is not valid; Code is its state.</exception>
        public void ThrowIfInvalidLicence()
        {
            UpdateLicenceState(ChangeOrigin.Internal);
            if (_licenceState == LicenceState.NotLoaded)
            {
                throw new LicenceNotFoundException();
            }

            if (_licenceState != LicenceState.Valid)
            {
                throw new InvalidLicenceException(_licenceState.ToString());
            }
        }

        /// <summary>
        /// Brings the session in line: a session without a token takes up the stored one; when a
        /// licence check is due (TimeBetweenCheckLicence after LastCheckLicence), the licence is
        /// validated and, where that asks for it, updated. Listeners hear of a changed token or
        /// licence state.
        /// </summary>
        /// <exception cref="TokenNotSetException">No token is held or stored: there is no connection.</exception>
        public void CheckSessionState()
        {
            var licenceState = _licenceState;
            TakeUpStoredToken();

            if (Token != null && IsLicenceCheckDue)
            {
                // A refused or unreachable licence server is logged; the stored licence is checked
                // all the same.
                try
                {
                    var validation = AsyncHelper.RunSync(() => new ValidateLicenceUseCase(this).ExecuteAsync(new ValidateLicenceRequest()), SessionCheckTimeout);
                    if (validation.RequiresImmediateUpdate || validation.RequiresPeriodicUpdate)
                    {
                        AsyncHelper.RunSync(() => new UpdateLicenceUseCase(this).ExecuteAsync(new UpdateLicenceRequest { ChangeOrigin = ChangeOrigin.Internal }), SessionCheckTimeout);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Warn("LicenceSession.CheckSessionState", ex);
                }

                UpdateLicence(ChangeOrigin.Internal);
            }
            else
            {
                UpdateLicenceState(ChangeOrigin.Internal);
            }

            if (_licenceState != licenceState)
            {
                RaiseLicenceChanged(new LicenceChangedEventArgs(ChangeOrigin.Internal, _licenceState));
            }

            // With no token there is no connection, which the connection check reports.
            RequireToken();
        }

        #endregion

        #region Shared licence requests

        /// <summary>
        /// Check before a request that needs the token.
        /// </summary>
        /// <exception cref="TokenNotSetException">The session holds no token.</exception>
        public void CheckTokenBeforeRequest()
        {
            RequireToken();
        }

        public void CheckTokenBeforeRefresh(ChangeOrigin changeOrigin)
        {
            CheckTokenBeforeRequest();
        }

        /// <summary>
        /// Asks the licence server for the licence types the user can reach and keeps them; the
        /// check runs first, inside the request, so its failure comes back as the result.
        /// </summary>
        public Task<RequestResult> RefreshAccessibleLicenceTypesAsync(ChangeOrigin changeOrigin, Action check)
        {
            return RunRequestAsync(async () =>
            {
                check();
                AccessibleLicenceTypes = await _licenceApi.GetAccessibleLicenceTypeAsync(Token, _appId);
            }, $"Accessible licence types updated ({changeOrigin}).");
        }

        /// <summary>
        /// Hands the borrowed shared licence back to the licence server. With dropBorrowedLicence
        /// the borrowed licence is also dropped here: its file, the stored licence when it is that
        /// one (the valid licence of the licence folder takes its place, if any), and the token's
        /// borrow.
        /// </summary>
        public Task<RequestResult> ReleaseSharedLicenceAsync(bool dropBorrowedLicence)
        {
            return RunRequestAsync(async () =>
            {
                await _licenceApi.ReleaseSharedLicenceAsync(Token, _appId);
                if (dropBorrowedLicence && GetBorrowedLicenceFile() is { } borrowed)
                {
                    File.Delete(borrowed.Path);
                    if (Domain.Models.Licence.Current == borrowed.Licence)
                    {
                        SetLicenceInCache(null);
                        if (ServerProtocol.GetValidLicenceFromLocalDir(Token.SerialNumber, Token) is { } licence)
                        {
                            SaveLicence(licence);
                        }
                        else
                        {
                            UnloadLicence(ChangeOrigin.Application);
                        }
                    }

                    Token.IsBorrowShareLicence = false;
                    Token.LicenceExpirationDate = Token.TrueLicenceExpirationDate;
                    SetToken(Token);
                }
            }, "Shared licence released.");
        }

        #endregion

        public void Dispose()
        {
            _tokenStorage.StopFileWatcher();
            _licenceStorage.StopFileWatcher();
            _apiKeyStorage.StopFileWatcher();
            _registerHardwareLock.Dispose();
            (_logger as IDisposable)?.Dispose();
        }

        #region Private methods

        /// <summary>
        /// With no token in the session, takes up the one stored by an earlier sign-in, if any.
        /// </summary>
        private void TakeUpStoredToken()
        {
            if (Token == null)
            {
                UpdateToken(ChangeOrigin.Internal);
                if (Token != null)
                {
                    RaiseTokenChanged(new TokenChangedEventArgs(ChangeOrigin.Internal, TokenState));
                }
            }
        }

        /// <exception cref="TokenNotSetException">The session holds no token.</exception>
        private Token RequireToken()
        {
            return Token ?? throw new TokenNotSetException();
        }

        private void SaveToken()
        {
            _tokenStorage.Token = Token;
            _tokenStorage.TokenState = TokenState;
            _tokenStorage.TokenType = TokenType;
            _tokenStorage.Save();
        }

        /// <summary>
        /// The stored licence, or null when none is stored.
        /// </summary>
        private Domain.Models.Licence? LoadLicence()
        {
            var buffer = _licenceStorage.LicenceBuffer;
            if (buffer is not { Length: > 0 })
            {
                return null;
            }

            var licence = ReadLicence(buffer, LicenceSource.LocalFile);
            licence.UserId = _licenceStorage.UserId;
            return licence;
        }

        private void StoreLicence(Domain.Models.Licence licence)
        {
            _licenceStorage.UserId = licence.UserId!;
            _licenceStorage.LicenceBuffer = licence.Buffer ?? [];
            _licenceStorage.Save();
        }

        /// <summary>
        /// A licence check is due TimeBetweenCheckLicence after the last one. A clock set back
        /// gives a negative time since the last check, which checks again.
        /// </summary>
        private bool IsLicenceCheckDue
        {
            get
            {
                var sinceLastCheck = DateTime.Now - _lastCheckLicence;
                return sinceLastCheck < TimeSpan.Zero || sinceLastCheck >= _timeBetweenCheckLicence;
            }
        }

        /// <summary>
        /// Validates the licence and sets the licence state. Unless forced, a state checked less
        /// than TimeBetweenCheckLicence ago is kept.
        /// </summary>
        private void ExecuteValidate(Domain.Models.Licence? licence, bool forceUpdate = false)
        {
            if (!forceUpdate && _licenceState != LicenceState.NotLoaded && !IsLicenceCheckDue)
            {
                return;
            }

            if (licence?.Buffer is not { Length: > 0 })
            {
                _licenceState = LicenceState.NotLoaded;
            }
            else if (!LicenceMatch())
            {
                _licenceState = LicenceState.Invalid;
            }
            else if (!HardwareMatch())
            {
                _licenceState = LicenceState.Invalid | LicenceState.InvalidHID;
            }
            else if (!ExpirationMatch())
            {
                _licenceState = LicenceState.Invalid | LicenceState.LicenceExpired;
            }
            else
            {
                _licenceState = LicenceState.Valid;
            }

            // Set after the expiration check, which compares the clock with the previous check.
            _lastCheckLicence = DateTime.Now;
        }

        /// <summary>
        /// Runs a request and hands back its result: success, or the failure with its exception.
        /// </summary>
        private async Task<RequestResult> RunRequestAsync(Func<Task> request, string message)
        {
            try
            {
                await request();
                return RequestResult.SuccessfulResult(message);
            }
            catch (Exception ex)
            {
                _logger.Error("LicenceSession.RunRequestAsync", ex);
                return RequestResult.BadRequestResult(ex.Message, ex);
            }
        }

        #endregion
    }
}
