/*
 * Exposes the licence client as an ILicenceManager by building one LicenceSession from the
 * injected ports and configuration, then handing that session to a new use-case object on every
 * call. Getters and events forward straight to the session, so each read reflects whatever the
 * last use case left there. Some public methods chain use cases: connect, then optionally refresh
 * accessible types and update the licence; borrow, then update the licence; verify, then refresh
 * types. Overloads taking a ChangeOrigin accept only ApiKey or File and throw ArgumentException
 * for any other value. The verify-and-update path writes trace lines to a log file under the
 * user's application data folder.
 */
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Application.UseCases;
using Ixsato.Licence.Client.Application.UseCases.BorrowSharedLicence;
using Ixsato.Licence.Client.Application.UseCases.Connect;
using Ixsato.Licence.Client.Application.UseCases.CreateAccount;
using Ixsato.Licence.Client.Application.UseCases.Disconnect;
using Ixsato.Licence.Client.Application.UseCases.LoadApiKeyFile;
using Ixsato.Licence.Client.Application.UseCases.LoadLicenceFile;
using Ixsato.Licence.Client.Application.UseCases.ReleaseSharedLicence;
using Ixsato.Licence.Client.Application.UseCases.RefreshAccessibleLicenceTypes;
using Ixsato.Licence.Client.Application.UseCases.UpdateLicence;
using Ixsato.Licence.Client.Application.UseCases.VerifyConnection;
using Ixsato.Licence.Client.Domain.Answers;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Events;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Domain.Models;
using System;
using System.IO;
using System.Net.Http;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Ixsato.Licence.Client.Application.Services
{
    /// <summary>
    /// Holds no licence state of its own. Everything lives in the single session created in the
    /// constructor, and the use cases read and change that session.
    /// </summary>
    public class LicenceManagerService : ILicenceManager
    {
        /// <summary>
        /// Shared by every use case built in this class. Replacing it would detach the getters and
        /// events from whatever the use cases update.
        /// </summary>
        private readonly LicenceSession _session;
        /// <summary>
        /// Resolves to the roaming application data folder, then IxsatoSystems, then
        /// diag_service.log. It is computed once per process when the type is first used.
        /// </summary>
        private static readonly string DiagPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "IxsatoSystems", "diag_service.log");

        /// <summary>
        /// Appends one trace line per call and swallows every exception, so a failing disk or
        /// missing permission never reaches the licence operation that is logging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Diag(string msg)
        {
            try
            {
                var dir = Path.GetDirectoryName(DiagPath);
                // Creates the IxsatoSystems folder on first use. Without it, AppendAllText would
                // throw and the line would be silently lost.
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir!);
                // Rotate if > 10 MB
                try { var fi = new FileInfo(DiagPath); if (fi.Exists && fi.Length > 10_000_000) File.Delete(DiagPath); } catch { }
                // Each line starts with a local timestamp in the pattern yyyy-MM-dd HH:mm:ss.fff
                // and the process id. This separates entries when several processes share the same
                // log file. The size check above runs first, so a file over 10,000,000 bytes is
                // deleted and this append starts a new one.
                File.AppendAllText(DiagPath, $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] [pid:{Environment.ProcessId}] {msg}\n");
            }
            catch { }
        }
        private static readonly TimeSpan ValidationUpdateTimeout = TimeSpan.FromSeconds(10);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenceManagerService(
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
            ILicenceConfiguration configuration)
        {
            // The configuration reaches the session twice: its AppId, shop URL, shop text and
            // licensed item go in as constructor arguments, and the whole object is also assigned
            // to the Configuration property.
            _session = new LicenceSession(
                authService, licenceApi, orderApi, userApi,
                tokenStorage, licenceStorage, apiKeyStorage,
                validator, logger, licenceFileParser,
                configuration.AppId, configuration.ShopURL, configuration.ShopText, configuration.LicensedItem)
            {
                Configuration = configuration
            };
        }
        #region ILicenceManager - Getters

        /// <summary>
        /// Each getter reads the session live with no caching, so values can change between two
        /// reads when a use case or event has run in between.
        /// </summary>
        public Token Token { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.Token; }
        public string Login { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.Login; }
        public DateTime TokenExpirationDate { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.TokenExpirationDate; }
        public TokenState TokenState { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.TokenState; }
        public Ixsato.Licence.Client.Domain.Enums.TokenType TokenType { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.TokenType; }
        public Ixsato.Licence.Client.Domain.Enums.LicenceType[] AccessibleLicenceTypes { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.AccessibleLicenceTypes; }
        public Ixsato.Licence.Client.Domain.Enums.LicenceType LicenceType { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.LicenceType; }
        public bool IsBorrowShareLicence { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.IsBorrowShareLicence; }
        public bool IsTrialLicence { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.IsTrialLicence; }
        public string UserId { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.UserId; }
        public bool IsStandAloneToken { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.IsStandAloneToken; }
        public bool IsWebToken { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.IsWebToken; }
        public bool IsValidToken { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.IsValidToken; }
        public DateTime LicenceExpirationDate { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.LicenceExpirationDate; }
        public DateTime TrueLicenceExpirationDate { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.TrueLicenceExpirationDate; }
        public string LicenceHardwareId { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.LicenceHardwareId; }
        public LicenceState LicenceState { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.LicenceState; }
        public string ShopURL { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.ShopUrl; }
        public string ShopText { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.ShopText; }
        public int FeatureCode { [MethodImpl(MethodImplOptions.NoInlining)] get => _session.FeatureCode; }

        /// <summary>
        /// Delegates to the session. Whatever the session decides is an invalid licence surfaces
        /// here as its exception, unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ThrowIfInvalidLicence() => _session.ThrowIfInvalidLicence();

        #endregion

        #region ILicenceManager - Authentication

        /// <summary>
        /// Sends only the email to the create-account use case and returns its answer unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<CreateAccountAnswer> CreateAccountAsync(string email)
        {
            var request = new CreateAccountRequest { Email = email };
            var response = await new CreateAccountUseCase(_session).ExecuteAsync(request);
            return response.Answer;
        }

        /// <summary>
        /// The two-argument API-key overload asks for neither follow-up update, so only the
        /// connection itself runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<ConnectionAnswer> ConnectionAsync(string apikey)
        {
            return await ConnectAndUpdateAsync(ConnectRequest.WithApiKey(apikey), false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<ConnectionAnswer> ConnectionAsync(string apikey, bool updateAccessibleLicenceTypes, bool updateLicence)
        {
            return await ConnectAndUpdateAsync(ConnectRequest.WithApiKey(apikey), updateAccessibleLicenceTypes, updateLicence);
        }

        /// <summary>
        /// Credentials follow the same path as an API key. Only the factory that builds the
        /// ConnectRequest differs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<ConnectionAnswer> ConnectionAsync(string login, string password)
        {
            return await ConnectAndUpdateAsync(ConnectRequest.WithCredentials(login, password), false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<ConnectionAnswer> ConnectionAsync(string login, string password, bool updateAccessibleLicenceTypes, bool updateLicence)
        {
            return await ConnectAndUpdateAsync(ConnectRequest.WithCredentials(login, password), updateAccessibleLicenceTypes, updateLicence);
        }

        /// <summary>
        /// Runs the verification alone, with no follow-up refresh or licence update.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<ConnectionAnswer> VerifConnectionAsync()
        {
            var request = new VerifyConnectionRequest();
            var response = await new VerifyConnectionUseCase(_session).ExecuteAsync(request);
            // The answer carries the verification's result.
            var connectionAnswer = response.Answer;
            return connectionAnswer;
        }

        /// <param name="changeOrigin">Origine du changement (API key ou fichier)</param>
        /// <param name="updateAccessibleLicenceTypes">Si true, met à jour les types de licence accessibles</param>
        /// <param name="updateLicence">Si true, met aussi à jour la licence</param>
        /// <returns>ConnectionAnswer</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<ConnectionAnswer> VerifConnectionAsync(ChangeOrigin changeOrigin, bool updateAccessibleLicenceTypes, bool updateLicence)
        {
            // Any origin other than ApiKey or File is rejected before the session is touched.
            if (changeOrigin != ChangeOrigin.ApiKey && changeOrigin != ChangeOrigin.File)
                throw new ArgumentException("Cette méthode est réservée aux callbacks PM afterChangeApiKey et afterChangeFile");

            // The returned answer is the verification's answer, even when a follow-up refresh ran
            // and failed.
            var connectionAnswer = await VerifyAndUpdateAsync(changeOrigin, updateAccessibleLicenceTypes, updateLicence);

            return connectionAnswer;
        }

        /// <summary>
        /// Delegates entirely to the disconnect use case and returns its answer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<DisconnectionAnswer> DisconnectAsync()
        {
            var request = new DisconnectRequest();
            var response = await new DisconnectUseCase(_session).ExecuteAsync(request);
            return response.Answer;
        }

        #endregion

        #region ILicenceManager - Licences

        /// <summary>
        /// Guards against an unusable token before any refresh. NotConnected and BadToken throw
        /// LicenceException, and every other token state is let through.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<RefreshAccessibleLicenceTypesAnswer> UpdateAccessibleLicenceTypesAsync()
        {
            if (TokenState == TokenState.NotConnected || TokenState == TokenState.BadToken)
                throw new LicenceException("Le token n'est pas valide");

            var request = new RefreshAccessibleLicenceTypesRequest();
            var response = await new RefreshAccessibleLicenceTypesUseCase(_session).ExecuteAsync(request);
            return response.Answer;
        }

        /// <param name="changeOrigin">Origine du changement (API key ou fichier)</param>
        /// <param name="updateLicence">Si true, met aussi à jour la licence</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<RefreshAccessibleLicenceTypesAnswer> UpdateAccessibleLicenceTypesAsync(ChangeOrigin changeOrigin, bool updateLicence)
        {
            if (changeOrigin != ChangeOrigin.ApiKey && changeOrigin != ChangeOrigin.File)
                throw new ArgumentException("Cette méthode est réservée aux callbacks PM afterChangeApiKey et afterChangeFile");

            // Unlike the parameterless overload, this one runs no token-state check. The refresh
            // use case runs whatever the current state is.
            var request = new RefreshAccessibleLicenceTypesRequest();
            var response = await new RefreshAccessibleLicenceTypesUseCase(_session).ExecuteAsync(request);

            // The licence update runs only when the caller asked for it and the refresh reports
            // SuccessfullyUpdate. Its answer is not returned, and only the refresh answer goes
            // back to the caller.
            if (updateLicence && response.Answer.SuccessfullyUpdate)
            {
                await new UpdateLicenceUseCase(_session).ExecuteAsync(new UpdateLicenceRequest());
            }

            return response.Answer;
        }

        /// <summary>
        /// Borrowing and the follow-up licence update use the same session, in that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<BorrowSharedLicenceAnswer> BorrowShareLicenceAsync(DateTime expirationDate)
        {
            var request = new BorrowSharedLicenceRequest { ExpirationDate = expirationDate };
            var response = await new BorrowSharedLicenceUseCase(_session).ExecuteAsync(request);
            var borrowAnswer = response.Answer;

            // A failed borrow skips the licence update. After a successful borrow, the update's
            // answer is discarded and only the borrow answer is returned.
            if (borrowAnswer.SuccessfullyBorrow)
            {
                await new UpdateLicenceUseCase(_session).ExecuteAsync(new UpdateLicenceRequest());
            }

            return borrowAnswer;
        }

        /// <summary>
        /// Releases the borrowed licence with no follow-up update, unlike the borrow path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<ReleaseBorrowedLicenceAnswer> ReleaseBorrowShareLicenceAsync()
        {
            var request = new ReleaseSharedLicenceRequest();
            var response = await new ReleaseSharedLicenceUseCase(_session).ExecuteAsync(request);
            return response.Answer;
        }

        /// <summary>
        /// Uses the same NotConnected and BadToken guard as the parameterless refresh, throwing
        /// LicenceException before the use case runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UpdateLicenceAnswer> UpdateLicenceAsync()
        {
            if (TokenState == TokenState.NotConnected || TokenState == TokenState.BadToken)
                throw new LicenceException("Le token n'est pas valide");

            var request = new UpdateLicenceRequest();
            var response = await new UpdateLicenceUseCase(_session).ExecuteAsync(request);
            return response.Answer;
        }

        /// <param name="changeOrigin">Origine du changement (API key ou fichier)</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UpdateLicenceAnswer> UpdateLicenceAsync(ChangeOrigin changeOrigin)
        {
            // Only the ApiKey and File callbacks may use this overload. Other origins throw
            // ArgumentException.
            if (changeOrigin != ChangeOrigin.ApiKey && changeOrigin != ChangeOrigin.File)
                throw new ArgumentException("Cette méthode est réservée aux callbacks PM afterChangeApiKey et afterChangeFile");

            // A file origin adds one requirement beyond the token state: the session must report
            // that it connected from a file token. A valid token obtained another way still throws
            // here.
            if (changeOrigin == ChangeOrigin.File)
            {
                // For example, if IsConnectedFromFileToken is false, this throws even when the
                // token state is otherwise usable.
                if (!_session.IsConnectedFromFileToken || TokenState == TokenState.BadToken || TokenState == TokenState.NotConnected)
                {
                    throw new LicenceException("Le token n'est pas valide");
                }
            }
            else 
            {
                if (TokenState == TokenState.NotConnected || TokenState == TokenState.BadToken)
                    throw new LicenceException("Le token n'est pas valide");
            }

            var request = new UpdateLicenceRequest();
            
            var response = await new UpdateLicenceUseCase(_session).ExecuteAsync(request);
            return response.Answer;
        }

        /// <summary>
        /// Passes the path to the load use case unchanged and returns its answer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<LoadLicenceFileAnswer> LoadLicenceFileAsync(string filePath)
        {
            var request = new LoadLicenceFileRequest { FilePath = filePath };
            var response = await new LoadLicenceFileUseCase(_session).ExecuteAsync(request);
            return response.Answer;
        }

        #endregion

        #region ILicenceManager - Validation

        /// <summary>
        /// Returns a RequestResult converted from the use case response, not a dedicated answer
        /// type like the other loaders.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<RequestResult> LoadApiKeyFileAsync(string filePath)
        {
            var request = new LoadApiKeyFileRequest { FilePath = filePath };
            var response = await new LoadApiKeyFileUseCase(_session).ExecuteAsync(request);
            return response.ToRequestResult();
        }

        /// <summary>
        /// Synchronous. Anything CheckSessionState throws reaches the caller directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckConnection()
        {
            _session.CheckSessionState();
        }

        /// <summary>
        /// Connects with the API key and no follow-up updates, then judges success by the session's
        /// token state, not by the answer's flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task AuthenticateWithApiKeyAsync(string apiKey)
        {
            var answer = await ConnectionAsync(apiKey);
            // When the state cannot operate, the thrown LicenceNotActiveException carries the
            // message of the answer's exception, if the answer has one.
            if (!TokenState.CanOperate())
                throw new LicenceNotActiveException(answer.Exception?.Message!);
        }

        /// <summary>
        /// Runs only a verification. Its answer is discarded and no exception of its own is thrown,
        /// unlike the overload that takes a key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task AuthenticateWithApiKeyAsync()
        {
            await VerifConnectionAsync();
        }

        /// <summary>
        /// Both lookups delegate to the session. The out value and the boolean come from it
        /// unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetCustomField(string customFieldName, out string value) => _session.TryGetCustomField(customFieldName, out value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsTenDukeRoutedUser(string email) => _session.IsTenDukeRoutedUser(email);

        #endregion

        #region ILicenceManager - Events

        /// <summary>
        /// Each event stores its handlers on the session, so subscribing here is the same as
        /// subscribing to the session. Handlers fire whenever a use case raises the event,
        /// whichever method started it.
        /// </summary>
        public event EventHandler<ConnectionEventArgs> ConnectionEvent
        {
            [MethodImpl(MethodImplOptions.NoInlining)] add => _session.ConnectionEvent += value;
            [MethodImpl(MethodImplOptions.NoInlining)] remove => _session.ConnectionEvent -= value;
        }

        public event EventHandler<DisconnectionEventArgs> DisconnectionEvent
        {
            [MethodImpl(MethodImplOptions.NoInlining)] add => _session.DisconnectionEvent += value;
            [MethodImpl(MethodImplOptions.NoInlining)] remove => _session.DisconnectionEvent -= value;
        }

        public event EventHandler<AccessibleLicenceTypesEventArgs> AccessibleLicenceTypesChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)] add => _session.AccessibleLicenceTypesChanged += value;
            [MethodImpl(MethodImplOptions.NoInlining)] remove => _session.AccessibleLicenceTypesChanged -= value;
        }

        public event EventHandler<TokenChangedEventArgs> TokenChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)] add => _session.TokenChanged += value;
            [MethodImpl(MethodImplOptions.NoInlining)] remove => _session.TokenChanged -= value;
        }

        public event EventHandler<LicenceChangedEventArgs> LicenceChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)] add => _session.LicenceChanged += value;
            [MethodImpl(MethodImplOptions.NoInlining)] remove => _session.LicenceChanged -= value;
        }

        #endregion

        #region Private Methods - Wiring

        /// <summary>
        /// The follow-up updates call the public methods, so their NotConnected and BadToken guards
        /// still apply and can throw LicenceException after the connection succeeded. Their answers
        /// are discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<ConnectionAnswer> ConnectAndUpdateAsync(Ixsato.Licence.Client.Application.UseCases.Connect.ConnectRequest request, bool updateTypes, bool updateLicence)
        {
            var response = await new ConnectUseCase(_session).ExecuteAsync(request);
            var connectionAnswer = response.Answer;

            // Only a successful connection lets the follow-up updates run. Any other result
            // returns the answer with no further calls. When both flags are set, the accessible
            // types are refreshed before the licence is updated.
            bool success = connectionAnswer.SuccessfullyConnected;

            if (updateTypes && success)
            {
                // Any exception from the refresh propagates, so the licence update below is not
                // attempted.
                await UpdateAccessibleLicenceTypesAsync();
            }

            if (updateLicence && success)
            {
                await UpdateLicenceAsync();
            }

            return connectionAnswer;
        }

        /// <summary>
        /// Verifies the current connection, then optionally refreshes accessible types with the
        /// origin passed through. The licence update is reached only via that refresh: if
        /// updateTypes is false, no licence update runs even when updateLicence is true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<ConnectionAnswer> VerifyAndUpdateAsync(ChangeOrigin changeOrigin, bool updateTypes, bool updateLicence)
        {
            // START and END markers bracket one pass in the log. A missing END line shows that the
            // pass threw before finishing.
            Diag("===== VerifyAndUpdateAsync START =====");

            var request = new VerifyConnectionRequest();
            var response = await new VerifyConnectionUseCase(_session).ExecuteAsync(request);
            var connectionAnswer = response.Answer;

            // Logs the token state and type after verification, next to the use case's own success
            // flag.
            Diag($"Validation: State={TokenState}, Type={TokenType}, IsSuccess={response.Success}");

            // Success needs both the use case's flag and a usable token state. For example,
            // Success true with TokenState BadToken still skips the refresh.
            bool success = response.Success &&
                           TokenState != TokenState.NotConnected &&
                           TokenState != TokenState.BadToken;

            if (updateTypes && success)
            {
                // The ChangeOrigin overload does the licence update itself, only when
                // updateLicence is set and the refresh reports SuccessfullyUpdate.
                await UpdateAccessibleLicenceTypesAsync(changeOrigin, updateLicence);
            }

            // The verification answer is returned whatever the refresh or licence update produced.
            Diag("===== VerifyAndUpdateAsync END =====");
            return connectionAnswer;
        }

        /// <summary>
        /// Helper utilitaire : met à jour les types accessibles puis la licence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<RefreshAccessibleLicenceTypesAnswer> UpdateAccessibleLicenceTypesWithLicenceAsync(ChangeOrigin changeOrigin)
        {
            Diag("===== UpdateAccessibleLicenceTypesWithLicenceAsync START =====");

            if (changeOrigin != ChangeOrigin.ApiKey && changeOrigin != ChangeOrigin.File)
                throw new ArgumentException("Cette méthode est réservée aux callbacks PM afterChangeApiKey et afterChangeFile");

            if (TokenState == TokenState.NotConnected || TokenState == TokenState.BadToken)
            {
                Diag("UpdateAccessibleLicenceTypesWithLicenceAsync: Token not valid, aborting");
                return new RefreshAccessibleLicenceTypesAnswer(RequestResult.BadRequestResult("Le token n'est pas valide", null!));
            }

            // Mettre à jour les types accessibles
            var request = new RefreshAccessibleLicenceTypesRequest();
            var response = await new RefreshAccessibleLicenceTypesUseCase(_session).ExecuteAsync(request);

            Diag($"RefreshAccessibleLicenceTypes: IsSuccess={response.Answer.SuccessfullyUpdate}");

            if (response.Answer.SuccessfullyUpdate)
            {
                await new UpdateLicenceUseCase(_session).ExecuteAsync(new UpdateLicenceRequest());
            }
            
            return response.Answer;
        }

        #endregion

        #region Private Methods - Background Validator

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTokenFileChanged()
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnApiKeyFileChanged()
        {
            
        }

        #endregion
    }
}
