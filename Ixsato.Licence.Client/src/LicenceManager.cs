using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Helpers;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Application.UseCases.BorrowSharedLicence;
using Ixsato.Licence.Client.Application.UseCases.Connect;
using Ixsato.Licence.Client.Application.UseCases.ConnectWithBrowser;
using Ixsato.Licence.Client.Application.UseCases.CreateAccount;
using Ixsato.Licence.Client.Application.UseCases.Disconnect;
using Ixsato.Licence.Client.Application.UseCases.LoadApiKeyFile;
using Ixsato.Licence.Client.Application.UseCases.LoadLicenceFile;
using Ixsato.Licence.Client.Application.UseCases.RefreshAccessibleLicenceTypes;
using Ixsato.Licence.Client.Application.UseCases.ReleaseSharedLicence;
using Ixsato.Licence.Client.Application.UseCases.UpdateLicence;
using Ixsato.Licence.Client.Application.UseCases.VerifyConnection;
using Ixsato.Licence.Client.Domain;
using Ixsato.Licence.Client.Domain.Answers;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Events;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Infrastructure.ApiGateway;
using Ixsato.Licence.Client.Infrastructure.Networking.Http;
using Ixsato.Licence.Client.Infrastructure.Networking.Providers;
using Ixsato.Licence.Client.Infrastructure.Security;
using Ixsato.Licence.Client.Infrastructure.Storage;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Ixsato.Licence.Client;

/// <summary>
/// Provides licence management functionalities within a specific application context.
/// </summary>
/// <remarks>
/// An instance of <see cref="LicenceManager"/> is created by the <see cref="Initialize"/> method.
/// Retrieve it with the <see cref="GetInstance(int)"/> method.
/// </remarks>
public sealed class LicenceManager : ILicenceManager, IDisposable
{
  #region private static Dictionary<int, LicenceManager?> _instances = new Dictionary<int, LicenceManager?>();
  // One instance per AppId. Guarded by _instancesLock. Disposed instances are removed automatically.
  private static readonly Dictionary<int, LicenceManager?> _instances = new();
  /// <summary>
  /// Guards every read and write of _instances across Initialize, GetInstance, Dispose and the test
  /// reset.
  /// </summary>
  private static readonly object _instancesLock = new();
  #endregion

  #region private static readonly Lazy<string> _sourceDirectoryPath = new Lazy<string>
  // lazy instantiation to be sure to get an assembly location
  private static readonly Lazy<string> _sourceDirectoryPath = new(() =>
    Get.FirstExecutingNonSystemModuleDirectoryPath() ??
    Get.FirstExecutingModuleDirectoryPath() ??
    Get.EntryAssemblyLocationFolderPath() ??
    Environment.CurrentDirectory);
  #endregion

  #region private static readonly Lazy<string> _logsDirectoryPath = new Lazy<string>
  // lazy instantiation to be sure to get an assembly location
  private static readonly Lazy<string> _logsDirectoryPath = new(() =>
    Get.FirstExecutingNonSystemModuleDirectoryPath() ??
    Get.FirstExecutingModuleDirectoryPath() ??
    Get.EntryAssemblyLocationFolderPath() ??
    Environment.CurrentDirectory);
  #endregion

  #region private readonly fields
  private readonly LicenceSession _session;
  private readonly IMigrationConfigProvider _migrationConfig;
  private readonly IAuth0Service _auth0Service;
  private readonly ILoginSessionsApiService _loginSessionsApiService;
  private readonly ITenDukeService _tenDukeService;
  private readonly ICredentialStorage _credentialStorage;
  #endregion

  #region public static LicenceManager? GetInstance(int appId)
  /// <summary>
  /// Returns the <see cref="LicenceManager"/> instance used by the user of this library.
  /// </summary>
  /// <param name="appId">Application where this library is used.</param>
  /// <returns>The instance registered for <paramref name="appId"/>, or <c>null</c> if none has been created.</returns>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public static LicenceManager? GetInstance(int appId)
  {
    lock (_instancesLock)
    {
      // Returns null both when the AppId was never registered and when a null entry is stored.
      return _instances.TryGetValue(appId, out var instance) ? instance : null;
    }
  }
  #endregion

  #region public static LicenceManager Initialize(ILicenceConfiguration configuration, ILicenceValidator validator)
  /// <summary>
  /// Creates or retrieves the <see cref="LicenceManager"/> instance used by this application.
  /// </summary>
  /// <param name="configuration"><see cref="ILicenceConfiguration"/> instance supplying hosts, ids and keys.</param>
  /// <param name="validator">Highlights invalid licence.</param>
  /// <returns>The instance.</returns>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public static LicenceManager Initialize(ILicenceConfiguration configuration, ILicenceValidator validator)
  {
    var appId = configuration.AppId;
    lock (_instancesLock)
    {
      // A registered non-null instance wins. The configuration and validator passed to a second
      // call for the same AppId are not used.
      if (_instances.TryGetValue(appId, out var existing) && existing is not null)
      {
        return existing;
      }

      // The constructor runs inside the lock, so two concurrent calls for one AppId build only one
      // instance.
      return _instances[appId] = new(configuration, validator);
    }
  }
  #endregion

  #region internal static LicenceManager Initialize(test-specific dependencies)
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal static LicenceManager Initialize(
    ILicenceConfiguration configuration,
    IAuthenticationService authService,
    ILicenceApiService licenceApi,
    IOrderApiService orderApi,
    IUserApiService userApi,
    ITokenStorage tokenStorage,
    ILicenceStorage licenceStorage,
    IApiKeyStorage apiKeyStorage,
    ILicenceValidator validator,
    ILicenceLogger logger,
    ILicenceFileParser? licenceFileParser = null
  )
  {
    // The instance is built before taking the lock, which means its file watchers are already
    // registered. If another instance is already stored for this AppId, that one is returned and
    // this one is dropped.
    var instance = new LicenceManager(authService, licenceApi, orderApi, userApi, tokenStorage, licenceStorage, apiKeyStorage, validator, logger, configuration, licenceFileParser);
    lock (_instancesLock)
    {
      if (_instances.TryGetValue(instance._session.AppId, out var existing) && existing is not null)
      {
        return existing;
      }

      return _instances[instance._session.AppId] = instance;
    }
  }

  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal static void ClearAllInstancesForTesting()
  {
    lock (_instancesLock)
    {
      // Entries are removed without being disposed.
      _instances.Clear();
    }
  }
  #endregion

  #region public static string SourceDirectoryPath
  /// <summary>
  /// Gets the folder path of the source assembly.
  /// </summary>
  /// <exception cref="InvalidOperationException">Cannot access the source assembly or one of his ancestor directory</exception>
  public static string SourceDirectoryPath
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _sourceDirectoryPath.Value;
  }
  #endregion

  #region public static string LogsDirectoryPath
  /// <summary>
  /// Gets the path of the directory where logs are stored.
  /// </summary>
  /// <exception cref="InvalidOperationException">Cannot access the source assembly or one of his ancestor directory</exception>
  public static string LogsDirectoryPath
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _logsDirectoryPath.Value;
  }
  #endregion

  #region public static string TokenFilePath
  /// <summary>
  /// Gets the user authentication token file path.
  /// </summary>
  /// <exception cref="InvalidOperationException">Cannot access the source directory</exception>
  public static string TokenFilePath
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => Path.Combine(SourceDirectoryPath, "RefreshToken.key");
  }
  #endregion

  #region public static string GetLicenceFilePath(int appId)
  /// <summary>
  /// Gets the file path for licence storage based on the application ID.
  /// </summary>
  /// <param name="appId">Unique application identifier.</param>
  /// <returns>The licence file path.</returns>
  /// <remarks>AppId 1000 returns Licence.key for backward compatibility. Other AppIds return Licence.{appId}.key.</remarks>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public static string GetLicenceFilePath(int appId)
  {
    // AppId 1000 maps to "Licence.key", and any other id is embedded in the name. For example,
    // AppId 42 maps to "Licence.42.key".
    var fileName = appId == 1000 ? "Licence.key" : $"Licence.{appId}.key";
    return Path.Combine(SourceDirectoryPath, fileName);
  }
  #endregion

  #region public static string ApiKeyFilePath
  /// <summary>
  /// Gets the API key file used to authenticate with an API Key.
  /// </summary>
  /// <exception cref="InvalidOperationException">Cannot access the source directory</exception>
  public static string ApiKeyFilePath
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => Path.Combine(SourceDirectoryPath, "ApiKey.key");
  }
  #endregion

  #region internal static string GetDataDirectoryPath(string? fileRoot)
  /// <summary>
  /// Gets the folder of the data files: fileRoot when it is set, else <see cref="SourceDirectoryPath"/>.
  /// </summary>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal static string GetDataDirectoryPath(string? fileRoot)
  {
    return string.IsNullOrEmpty(fileRoot) ? SourceDirectoryPath : fileRoot;
  }
  #endregion

  #region private LicenceManager(ILicenceConfiguration configuration, ILicenceValidator validator)
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  private LicenceManager(ILicenceConfiguration configuration, ILicenceValidator validator)
#pragma warning disable S3966 // not a double dispose, but a nested dispose
    : this(
      new JwtAuthenticationService(),
      new LicenceApiService(),
      new OrderApiService(),
      new UserApiService(),
      new TokenStorage(configuration.AppId),
      new LicenceFileStorage(configuration.AppId, configuration.FileRoot),
      new LicenceFileApiKeyStorage(configuration.FileRoot),
      validator,
      new LicenceLogger(),
      configuration,
      new FeatureSortationParser(),
      migrationConfig: null,
      auth0Service: new Auth0Service(configuration.AppId, configuration.ClientId, configuration.Domain, configuration.Audience),
      credentialStorage: new CredentialStorage()
    )
#pragma warning restore S3966 // not a double dispose, but a nested dispose
  {
    // The chained this(...) constructor runs first. This check therefore fires only after the
    // session has already been built with the validator.
    ArgumentNullException.ThrowIfNull(validator);
  }

  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal LicenceManager(
      IAuthenticationService authService,
      ILicenceApiService licenceApi,
      IOrderApiService orderApi,
      IUserApiService userApi,
      ITokenStorage tokenStorage,
      ILicenceStorage licenceStorage,
      IApiKeyStorage apiKeyStorage,
      ILicenceValidator validator,
      ILicenceLogger logger,
      ILicenceConfiguration configuration,
      ILicenceFileParser? licenceFileParser = null,
      IMigrationConfigProvider? migrationConfig = null,
      IAuth0Service? auth0Service = null,
      ILoginSessionsApiService? loginSessionsApiService = null,
      ITenDukeService? tenDukeService = null,
      ICredentialStorage? credentialStorage = null
    )
  {
    // With no parser supplied, both constructors end up with a FeatureSortationParser.
    licenceFileParser ??= new FeatureSortationParser();

    _session = new(
      authService,
      licenceApi,
      orderApi,
      userApi,
      tokenStorage,
      licenceStorage,
      apiKeyStorage,
      validator,
      logger,
      licenceFileParser,
      configuration.AppId,
      configuration.ShopURL,
      configuration.ShopText,
      configuration.LicensedItem
    );

    // Each optional dependency falls back to a default built from the same configuration. Tests
    // can replace any subset of them. The login sessions and the ten-duke routing read the
    // migration configuration, so they are built after it.
    _migrationConfig = migrationConfig ?? new MigrationConfigProvider(configuration.AppId, configuration.FileRoot);
    _auth0Service = auth0Service ?? new Auth0Service(configuration.AppId, configuration.ClientId, configuration.Domain, configuration.Audience);
    _loginSessionsApiService = loginSessionsApiService ?? new LoginSessionsApiService(_migrationConfig);
    _tenDukeService = tenDukeService ?? new TenDukeService(_migrationConfig);
    _credentialStorage = credentialStorage ?? new CredentialStorage();
    // The session finds the data folder and signs in through the browser with these.
    _session.Configuration = configuration;
    _session.MigrationConfigProvider = _migrationConfig;
    _session.Auth0Service = _auth0Service;
    _session.LoginSessionsApiService = _loginSessionsApiService;
    _session.CredentialStorage = _credentialStorage;

    // Token watcher only covers legacy (FileRoot = ProgramData); with FileRoot set the normal
    // workflow never watches -- the file is written directly in user space.
    if (string.IsNullOrEmpty(configuration.FileRoot))
    {
      // The token file is watched only when FileRoot is null or empty. With FileRoot set,
      // TokenChanged is never raised from the file.
      _session.TokenStorage.Changed += OnTokenFileChanged;
      _session.TokenStorage.StartFileWatcher();
    }
    // The API key file is watched in every configuration, so OnApiKeyFileChanged can run on a
    // watcher thread at any time after construction.
    _session.ApiKeyStorage.Changed += OnApiKeyFileChanged;
    _session.ApiKeyStorage.StartFileWatcher();
  }
  #endregion

  #region public Token? Token
  /// <summary>
  /// Gets the <see cref="Domain.Models.Token"/> of this instance, if any.
  /// </summary>
  /// <returns>the user license token or <c>null</c>.</returns>
  public Token? Token
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.Token;
  }
  #endregion

  #region public string? Login
  /// <summary>
  /// Gets the <see cref="Domain.Models.Token"/> login connected to this instance.
  /// </summary>
  /// <returns>the login or <c>null</c>.</returns>
  public string? Login
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.Token?.UserMail;
  }
  #endregion

  #region public DateTime TokenExpirationDate
  /// <summary>
  /// Gets the token expiration date.
  /// </summary>
  public DateTime TokenExpirationDate
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.TokenExpirationDate;
  }
  #endregion

  #region public TokenState TokenState
  /// <summary>
  /// Gets the token state.
  /// </summary>
  public TokenState TokenState
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.TokenState;
  }
  #endregion

  #region public TokenType TokenType
  /// <summary>
  /// Gets the token type.
  /// </summary>
  public TokenType TokenType
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.TokenType;
  }
  #endregion

  #region public LicenceType[] AccessibleLicenceTypes
  /// <summary>
  /// Gets the accessible licence types.
  /// </summary>
  public LicenceType[] AccessibleLicenceTypes
  {
    // Returns a copy, so callers cannot change the session's list through this array.
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.AccessibleLicenceTypes.ToArray();
  }
  #endregion

  #region public LicenceType LicenceType
  /// <summary>
  /// Gets the licence type.
  /// </summary>
  public LicenceType LicenceType
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.LicenceType;
  }
  #endregion

  #region public bool IsBorrowShareLicence
  /// <summary>
  /// Gets a value indicating whether the licence type is a LicenceType.ShareLicence Borrow licence.
  /// </summary>
  public bool IsBorrowShareLicence
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.IsBorrowShareLicence;
  }
  #endregion

  #region public bool IsTrialLicence
  /// <summary>
  /// Gets a value indicating whether the licence type is a LicenceType.TrialLicence licence.
  /// </summary>
  public bool IsTrialLicence
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.IsTrialLicence;
  }
  #endregion

  #region public bool IsStandAloneToken
  /// <summary>
  /// Gets a value indicating whether the token type is a TokenType.StandAlone token.
  /// </summary>
  public bool IsStandAloneToken
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.IsStandAloneToken;
  }
  #endregion

  #region public bool IsWebToken
  /// <summary>
  /// Gets a value indicating whether the token type is a TokenType.Web token.
  /// </summary>
  public bool IsWebToken
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.IsWebToken;
  }
  #endregion

  #region public bool IsValidToken
  /// <summary>
  /// Gets a value indicating whether the token is valid.
  /// </summary>
  public bool IsValidToken
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.IsValidToken;
  }
  #endregion

  #region public DateTime LicenceExpirationDate
  /// <summary>
  /// Gets the licence expiration date.
  /// </summary>
  public DateTime LicenceExpirationDate
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.LicenceExpirationDate;
  }
  #endregion

  #region public DateTime TrueLicenceExpirationDate
  /// <summary>
  /// Gets the true licence expiration date. Different than LicenceExpirationDate only if licence is
  /// a borrow share licence.
  /// </summary>
  public DateTime TrueLicenceExpirationDate
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.TrueLicenceExpirationDate;
  }
  #endregion

  #region public LicenceState LicenceState
  /// <summary>
  /// Gets the licence state.
  /// </summary>
  public LicenceState LicenceState
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.LicenceState;
  }
  #endregion

  #region public string? LicenceHardwareId
  /// <summary>
  /// Gets the licence's hardware id.
  /// </summary>
  public string? LicenceHardwareId
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.Licence?.HardwareId;
  }
  #endregion

  #region public string? ShopURL
  /// <summary>
  /// Gets the shop URL of the licence configuration.
  /// </summary>
  public string? ShopURL
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.ShopUrl;
  }
  #endregion

  #region public string? ShopText
  /// <summary>
  /// Gets the shop text of the licence configuration.
  /// </summary>
  public string? ShopText
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.ShopText;
  }
  #endregion

  #region public int FeatureCode
  /// <summary>
  /// Gets the feature code of the current licence.
  /// </summary>
  public int FeatureCode
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get => _session.FeatureCode;
  }
  #endregion

  #region public void ThrowIfInvalidLicence()
  /// <summary>
  /// Validates and throws an exception is the licence is not valid.
  /// </summary>
  /// <exception cref="Domain.Exceptions.ApiEndPointNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.InvalidLicenceException"></exception>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public void ThrowIfInvalidLicence()
  {
    // Routed users are validated through the local-licence and refresh path below, never directly
    // through the session check.
    if (IsTenDukeRouted())
    {
      ThrowIfInvalidTenDukeLicence();
      return;
    }
    _session.ThrowIfInvalidLicence();
  }
  #endregion

  #region public async Task<CreateAccountAnswer> CreateAccountAsync(string email)
  /// <summary>
  /// Create a free account.
  /// </summary>
  /// <param name="email">Account login.</param>
  /// <returns>The account creation result.</returns>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task<CreateAccountAnswer> CreateAccountAsync(string email)
  {
    ThrowIfTenDukeRouted(email);

    var (createAccountResponse, exception) = await RunAsync(() => new CreateAccountUseCase(_session)
      .ExecuteAsync(new CreateAccountRequest { Email = email }))
      .ConfigureAwait(false);

    return createAccountResponse?.Answer ?? CreateAccountAnswer.CreateInvalid(exception!);
  }
  #endregion

  #region public async Task<ConnectionAnswer> ConnectionAsync(string apiKeyOrLogin)
  /// <summary>
  /// Connect this instance to a user account.
  /// </summary>
  /// <param name="apiKeyOrLogin">Authentication token (user APIKey) or account login.</param>
  /// <returns>The connection result.</returns>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task<ConnectionAnswer> ConnectionAsync(string apiKeyOrLogin)
  {
    ThrowIfTenDukeRouted(apiKeyOrLogin);

    var (response, exception) = await RunAsync(() => new ConnectWithBrowserUseCase(_session)
      .ExecuteAsync(new ConnectWithBrowserRequest { Email = apiKeyOrLogin }))
      .ConfigureAwait(false);
    if (response?.Answer.SuccessfullyConnected != true)
    {
      return response?.Answer ?? ConnectionAnswer.CreateInvalid(exception!);
    }
    // Connecting by browser always refreshes both the licence types and the licence. There are no
    // flags like the other overloads have.
    var licenceTypes = await UpdateAccessibleLicenceTypesWithLicenceAsync(ChangeOrigin.Connection).ConfigureAwait(false);
    // On success, the answer carries the refresh result, not the connect result.
    return new ConnectionAnswer(licenceTypes.RequestResult, _session.AccessibleLicenceTypes);
  }
  #endregion

  #region public async Task<ConnectionAnswer> ConnectionAsync(string apikey, bool updateAccessibleLicenceTypes, bool updateLicence)
  /// <summary>
  /// Connect this instance to a user account with an API Key.
  /// </summary>
  /// <param name="apikey">User API Key.</param>
  /// <param name="updateAccessibleLicenceTypes">Update available licence types.</param>
  /// <param name="updateLicence">Update licence.</param>
  /// <returns>The connection result.</returns>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task<ConnectionAnswer> ConnectionAsync(string apikey, bool updateAccessibleLicenceTypes, bool updateLicence)
  {
    ThrowIfTenDukeRouted(apikey);
    var request = ConnectRequest.WithApiKey(apikey);
    return await ConnectAndUpdateAsync(request, updateAccessibleLicenceTypes, updateLicence).ConfigureAwait(false);
  }
  #endregion

  #region public async Task<ConnectionAnswer> ConnectionAsync(string login, string password)
  /// <summary>
  /// Connect this instance to a user account.
  /// </summary>
  /// <param name="login">Authentication token (user APIKey) or account login.</param>
  /// <param name="password">Account password.</param>
  /// <returns>The connection result.</returns>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task<ConnectionAnswer> ConnectionAsync(string login, string password)
  {
    return await ConnectionAsync(login, password, true, true).ConfigureAwait(false);
  }
  #endregion

  #region public async Task<ConnectionAnswer> ConnectionAsync(string login, string password, bool updateAccessibleLicenceTypes, bool updateLicence)
  /// <summary>
  /// Connect this instance to a user account with login and password.
  /// </summary>
  /// <param name="login">Account login.</param>
  /// <param name="password">Account password.</param>
  /// <param name="updateAccessibleLicenceTypes">Update available licence types.</param>
  /// <param name="updateLicence">Update licence.</param>
  /// <returns>The connection result.</returns>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task<ConnectionAnswer> ConnectionAsync(string login, string password, bool updateAccessibleLicenceTypes, bool updateLicence)
  {
    ThrowIfTenDukeRouted(login);
    var request = ConnectRequest.WithCredentials(login, password);
    return await ConnectAndUpdateAsync(request, updateAccessibleLicenceTypes, updateLicence).ConfigureAwait(false);
  }
  #endregion

  #region public async Task<ConnectionAnswer> VerifConnectionAsync()
  /// <summary>
  /// Check if connection is established.
  /// </summary>
  /// <exception cref="Domain.Exceptions.TokenNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.ApiEndPointNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.InvalidLicenceException"></exception>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public Task<ConnectionAnswer> VerifConnectionAsync()
  {
    return VerifConnectionAsync(ChangeOrigin.Code, true, true);
  }
  #endregion

  #region public Task<ConnectionAnswer> VerifConnectionAsync(ChangeOrigin changeOrigin, bool updateAccessibleLicenceTypes, bool updateLicence)
  /// <summary>
  /// Check if connection is established.
  /// </summary>
  /// <param name="changeOrigin">Tells who triggered LicenceManager.AccessibleLicenceTypesChanged event.</param>
  /// <param name="updateAccessibleLicenceTypes">Update available licence types.</param>
  /// <param name="updateLicence">Update licence.</param>
  /// <exception cref="Domain.Exceptions.TokenNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.ApiEndPointNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.InvalidLicenceException"></exception>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task<ConnectionAnswer> VerifConnectionAsync(ChangeOrigin changeOrigin, bool updateAccessibleLicenceTypes, bool updateLicence)
  {
    return await VerifyAndUpdateAsync(changeOrigin, updateAccessibleLicenceTypes, updateLicence).ConfigureAwait(false);
  }
  #endregion

  #region public async Task<DisconnectionAnswer> DisconnectAsync()
  /// <summary>
  /// Disconnect this instance from the user account.
  /// </summary>
  /// <exception cref="Domain.Exceptions.ApiEndPointNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotFoundException"></exception>
  /// <returns>The disconnection result.</returns>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task<DisconnectionAnswer> DisconnectAsync()
  {
    var (disconnectResponse, exception) = await RunAsync(() => new DisconnectUseCase(_session)
      .ExecuteAsync(new DisconnectRequest()))
      .ConfigureAwait(false);
    return disconnectResponse?.Answer ?? DisconnectionAnswer.CreateInvalid(exception!);
  }
  #endregion

  #region public async Task<RefreshAccessibleLicenceTypesAnswer> UpdateAccessibleLicenceTypesAsync(ChangeOrigin changeOrigin, bool updateLicence)
  /// <summary>
  /// Updates this instance's <see cref="AccessibleLicenceTypes"/>.
  /// </summary>
  /// <param name="changeOrigin">Tells who triggered LicenceManager.AccessibleLicenceTypesChanged event.</param>
  /// <param name="updateLicence">Update licence.</param>
  /// <exception cref="Domain.Exceptions.ApiEndPointNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.InvalidUpdatedLicenceException"></exception>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task<RefreshAccessibleLicenceTypesAnswer> UpdateAccessibleLicenceTypesAsync(ChangeOrigin changeOrigin, bool updateLicence)
  {
    var (response, exception) = await RunAsync(() => new RefreshAccessibleLicenceTypesUseCase(_session).ExecuteAsync(
      new RefreshAccessibleLicenceTypesRequest { ChangeOrigin = changeOrigin }
    )).ConfigureAwait(false);
    var answer = response?.Answer ?? RefreshAccessibleLicenceTypesAnswer.CreateInvalid(exception!);
    if (answer.SuccessfullyUpdate)
    {
      // The types event is raised before the licence update. LicenceChanged fires only when both
      // the refresh and the update succeed.
      _session.RaiseAccessibleLicenceTypesChanged(new (changeOrigin, _session.AccessibleLicenceTypes));
      if (updateLicence)
      {
        var (updateLicenceResponse, _) = await RunAsync(() => new UpdateLicenceUseCase(_session)
          .ExecuteAsync(new UpdateLicenceRequest { ChangeOrigin = changeOrigin }))
          .ConfigureAwait(false);
        if (updateLicenceResponse?.Answer.SuccessfullyUpdated == true)
        {
          _session.RaiseLicenceChanged(new (changeOrigin, _session.LicenceState));
        }
      }
    }
    // The answer reflects only the refresh result. A failed licence update does not change it.
    return answer;
  }
  #endregion

  #region public async Task<RefreshAccessibleLicenceTypesAnswer> UpdateAccessibleLicenceTypesAsync()
  /// <summary>
  /// Updates this instance's <see cref="AccessibleLicenceTypes"/>.
  /// </summary>
  /// <exception cref="Domain.Exceptions.ApiEndPointNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.InvalidUpdatedLicenceException"></exception>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public Task<RefreshAccessibleLicenceTypesAnswer> UpdateAccessibleLicenceTypesAsync()
  {
    return UpdateAccessibleLicenceTypesAsync(ChangeOrigin.Code, true);
  }
  #endregion

  #region public async Task<BorrowSharedLicenceAnswer> BorrowShareLicenceAsync(DateTime expirationDate)
  /// <summary>
  /// Borrow a share licence.
  /// </summary>
  /// <param name="expirationDate">Borrow licence expiration date.</param>
  /// <exception cref="Domain.Exceptions.ApiEndPointNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.InvalidLicenceException"></exception>
  /// <exception cref="Domain.Exceptions.InvalidSharedLicenceException"></exception>
  /// <returns>borrow share licence answer</returns>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task<BorrowSharedLicenceAnswer> BorrowShareLicenceAsync(DateTime expirationDate)
  {
    var (borrowSharedLicenceResponse, exception) = await RunAsync(() => new BorrowSharedLicenceUseCase(_session)
      .ExecuteAsync(new BorrowSharedLicenceRequest { ExpirationDate = expirationDate }))
      .ConfigureAwait(false);
    var answer = borrowSharedLicenceResponse?.Answer ?? BorrowSharedLicenceAnswer.CreateInvalid(exception!);
    if (answer.SuccessfullyBorrow)
    {
      // A successful borrow is always reported with ChangeOrigin.Application, whatever triggered
      // it.
      _session.RaiseAccessibleLicenceTypesChanged(new (ChangeOrigin.Application, _session.AccessibleLicenceTypes));
      var (updateLicenceResponse, _) = await RunAsync(() => new UpdateLicenceUseCase(_session)
        .ExecuteAsync(new UpdateLicenceRequest { ChangeOrigin = ChangeOrigin.Application }))
        .ConfigureAwait(false);
      if (updateLicenceResponse?.Answer.SuccessfullyUpdated == true)
      {
        _session.RaiseLicenceChanged(new (ChangeOrigin.Application, _session.LicenceState));
      }
    }

    return answer;
  }
  #endregion

  #region public async Task<ReleaseBorrowedLicenceAnswer> ReleaseBorrowShareLicenceAsync()
  /// <summary>
  /// Releases the shared BorrowShared licence held under this session's API Key.
  /// </summary>
  /// <exception cref="Domain.Exceptions.ApiEndPointNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotFoundException"></exception>
  /// <returns>Release answer with request result.</returns>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task<ReleaseBorrowedLicenceAnswer> ReleaseBorrowShareLicenceAsync()
  {
    var (releaseSharedLicenceResponse, exception) = await RunAsync(() => new ReleaseSharedLicenceUseCase(_session)
      .ExecuteAsync(new ReleaseSharedLicenceRequest { ChangeOrigin = ChangeOrigin.Application }))
      .ConfigureAwait(false);
    var answer = releaseSharedLicenceResponse?.Answer ?? ReleaseBorrowedLicenceAnswer.CreateInvalid(exception!);
    if (answer.SuccessfullyRelease)
    {
      // Release raises only the types event. The licence is not refreshed here.
      _session.RaiseAccessibleLicenceTypesChanged(new(ChangeOrigin.Application, _session.AccessibleLicenceTypes));
    }

    return answer;
  }
  #endregion

  #region public async Task<UpdateLicenceAnswer> UpdateLicenceAsync()
  /// <summary>
  /// Updates the active licence.
  /// </summary>
  /// <exception cref="Domain.Exceptions.ApiEndPointNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.InvalidUpdatedLicenceException"></exception>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task<UpdateLicenceAnswer> UpdateLicenceAsync()
  {
    var (updateLicenceResponse, exception) = await RunAsync(() => new UpdateLicenceUseCase(_session)
      .ExecuteAsync(new UpdateLicenceRequest { ChangeOrigin = ChangeOrigin.Code }))
      .ConfigureAwait(false);
    var answer = updateLicenceResponse?.Answer ?? UpdateLicenceAnswer.CreateInvalid(exception!);
    if (answer.SuccessfullyUpdated)
    {
      _session.RaiseLicenceChanged(new (ChangeOrigin.Code, _session.LicenceState));
    }
    return answer;
  }
  #endregion

  #region public async Task<UpdateLicenceAnswer> UpdateLicenceAsync(ChangeOrigin changeOrigin)
  /// <summary>
  /// Updates the active license.
  /// </summary>
  /// <param name="changeOrigin">Tells who triggered LicenceManager.LicenceChanged event.</param>
  /// <exception cref="Domain.Exceptions.ApiEndPointNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.InvalidUpdatedLicenceException"></exception>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task<UpdateLicenceAnswer> UpdateLicenceAsync(ChangeOrigin changeOrigin)
  {
    var (updateLicenceResponse, exception) = await RunAsync(() => new UpdateLicenceUseCase(_session)
      .ExecuteAsync(new UpdateLicenceRequest { ChangeOrigin = changeOrigin }))
      .ConfigureAwait(false);
    var answer = updateLicenceResponse?.Answer ?? UpdateLicenceAnswer.CreateInvalid(exception!);
    if (answer.SuccessfullyUpdated)
    {
      _session.RaiseLicenceChanged(new (changeOrigin, _session.LicenceState));
    }
    return answer;
  }
  #endregion

  #region public async Task<LoadLicenceFileAnswer> LoadLicenceFileAsync(string filePath)
  /// <summary>
  /// Load licence from file.
  /// </summary>
  /// <param name="filePath">Custom file path where saving licence.</param>
  /// <exception cref="Domain.Exceptions.ApiEndPointNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.InvalidLicenceException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotFoundException"></exception>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task<LoadLicenceFileAnswer> LoadLicenceFileAsync(string filePath)
  {
    var (loadLicenceFileResponse, exception) = await RunAsync(() => new LoadLicenceFileUseCase(_session)
      .ExecuteAsync(new LoadLicenceFileRequest { FilePath = filePath }))
      .ConfigureAwait(false);

    return loadLicenceFileResponse?.Answer ?? LoadLicenceFileAnswer.CreateInvalid(exception!);
  }
  #endregion

  #region LoadApiKeyFileAsync(string filePath)
  /// <summary>
  /// Load API key file.
  /// </summary>
  /// <param name="filePath">Custom file path where saving licence.</param>
  /// <exception cref="Domain.Exceptions.ApiEndPointNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.InvalidLicenceException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotFoundException"></exception>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task<RequestResult> LoadApiKeyFileAsync(string filePath)
  {
    var (useCaseResponse, exception) = await RunAsync(() => new LoadApiKeyFileUseCase(_session)
      .ExecuteAsync(new LoadApiKeyFileRequest { FilePath = filePath }))
      .ConfigureAwait(false);
    return (useCaseResponse ?? new LoadApiKeyFileResponse(false, exception!.Message, exception)).ToRequestResult();
  }
  #endregion

  #region public void CheckConnection()
  /// <summary>
  /// Checks the connection.
  /// </summary>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public void CheckConnection()
  {
    // The session state check runs only for users who are not routed.
    if (!IsTenDukeRouted())
    {
      _session.CheckSessionState();
    }
  }
  #endregion

  #region public async Task AuthenticateWithApiKeyAsync(string apiKey)
  /// <summary>
  /// Authenticates the user with an API Key (one-shot, no persistence).
  /// </summary>
  /// <param name="apiKey">The user's API Key.</param>
  /// <returns>A Task.</returns>
  /// <exception cref="Domain.Exceptions.ApiEndPointNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotFoundException"></exception>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task AuthenticateWithApiKeyAsync(string apiKey)
  {
    ThrowIfTenDukeRouted(apiKey);
    _ = await ConnectionAsync(apiKey, true, true).ConfigureAwait(false);
  }
  #endregion

  #region public async Task AuthenticateWithApiKeyAsync()
  /// <summary>
  /// Authenticates the user with their API Key from file (backward compatible).
  /// </summary>
  /// <returns>A Task.</returns>
  /// <exception cref="Domain.Exceptions.ApiEndPointNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.TokenNotFoundException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.LicenceNotFoundException"></exception>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public async Task AuthenticateWithApiKeyAsync()
  {
    // A missing or unreadable key file throws, while a readable but whitespace key returns without
    // connecting.
    var readResult = TryReadApiKey(out var apiKey);
    if (!readResult)
    {
      throw new ApiKeyNotFoundException();
    }

    if (!string.IsNullOrWhiteSpace(apiKey))
    {
      ThrowIfTenDukeRouted(apiKey!);
      await ConnectionAsync(apiKey!, true, true).ConfigureAwait(false);
    }
  }
  #endregion

  #region public bool TryGetCustomField(string customFieldName, out string? value)
  /// <summary>
  /// Extracts the value of the licence's custom field name.
  /// </summary>
  /// <param name="customFieldName"></param>
  /// <param name="value"></param>
  /// <returns>The value of this custom field if it exists in the licence.</returns>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public bool TryGetCustomField(string customFieldName, out string? value)
  {
    // With no licence loaded the method returns false; the licence's validator looks the field up.
    return _session.TryGetCustomField(customFieldName, out value);
  }
  #endregion

  #region public event EventHandler<ConnectionEventArgs>? ConnectionEvent
  /// <summary>
  /// Event raised when connection is established.
  /// </summary>
  public event EventHandler<ConnectionEventArgs>? ConnectionEvent
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    add => _session.ConnectionEvent += value;

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    remove => _session.ConnectionEvent -= value;
  }
  #endregion

  #region public event EventHandler<DisconnectionEventArgs>? DisconnectionEvent
  /// <summary>
  /// Event raised when connection is lost.
  /// </summary>
  public event EventHandler<DisconnectionEventArgs>? DisconnectionEvent
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    add => _session.DisconnectionEvent += value;

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    remove => _session.DisconnectionEvent -= value;
  }
  #endregion

  #region public event EventHandler<AccessibleLicenceTypesEventArgs>? AccessibleLicenceTypesChanged
  /// <summary>
  /// Event raised when <see cref="AccessibleLicenceTypes"/> changed.
  /// </summary>
  public event EventHandler<AccessibleLicenceTypesEventArgs>? AccessibleLicenceTypesChanged
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    add => _session.AccessibleLicenceTypesChanged += value;

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    remove => _session.AccessibleLicenceTypesChanged -= value;
  }
  #endregion

  #region public event EventHandler<TokenChangedEventArgs>? TokenChanged
  /// <summary>
  /// Event raised when <see cref="Domain.Models.Token"/> changed.
  /// </summary>
  public event EventHandler<TokenChangedEventArgs>? TokenChanged
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    add => _session.TokenChanged += value;

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    remove => _session.TokenChanged -= value;
  }
  #endregion

  #region public event EventHandler<LicenceChangedEventArgs>? LicenceChanged
  /// <summary>
  /// Event raised when <see cref="Domain.Models.Licence"/> changed.
  /// </summary>
  public event EventHandler<LicenceChangedEventArgs>? LicenceChanged
  {
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    add => _session.LicenceChanged += value;

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    remove => _session.LicenceChanged -= value;
  }
  #endregion

  #region private async Task<ConnectionAnswer> ConnectAndUpdateAsync(ConnectRequest request, bool updateTypes, bool updateLicence)
  /// <summary>
  /// Executes a connect use case then (optionally) refreshes accessible licence types and licence.
  /// </summary>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  private async Task<ConnectionAnswer> ConnectAndUpdateAsync(ConnectRequest request, bool updateTypes, bool updateLicence)
  {
    var (response, exception) = await RunAsync(() => new ConnectUseCase(_session).ExecuteAsync(request)).ConfigureAwait(false);
    var answer = response?.Answer ?? ConnectionAnswer.CreateInvalid(exception!);
    // The licence is refreshed only together with the types. When updateTypes is false,
    // updateLicence has no effect.
    if (updateTypes && answer.SuccessfullyConnected)
    {
      var licenceTypes = await UpdateAccessibleLicenceTypesAsync(ChangeOrigin.Connection, updateLicence).ConfigureAwait(false);
      return new ConnectionAnswer(licenceTypes.RequestResult, _session.AccessibleLicenceTypes);
    }
    return answer;
  }
  #endregion

  #region private async Task<ConnectionAnswer> VerifyAndUpdateAsync(ChangeOrigin changeOrigin, bool updateTypes, bool updateLicence)
  /// <summary>
  /// Executes a verify-connection use case then (optionally) refreshes accessible licence types
  /// and raises the change event with the given origin.
  /// </summary>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  private async Task<ConnectionAnswer> VerifyAndUpdateAsync(ChangeOrigin changeOrigin, bool updateTypes, bool updateLicence)
  {
    var (response, exception) = await RunAsync(() => new VerifyConnectionUseCase(_session).ExecuteAsync(new VerifyConnectionRequest { ChangeOrigin = changeOrigin })).ConfigureAwait(false);
    var answer = response?.Answer ?? ConnectionAnswer.CreateInvalid(exception!);
    // Same rule as in ConnectAndUpdateAsync. updateLicence matters only when updateTypes is true
    // and verification succeeded.
    if (updateTypes && answer.SuccessfullyConnected)
    {
      var licenceTypes = await UpdateAccessibleLicenceTypesAsync(changeOrigin, updateLicence).ConfigureAwait(false);
      return new ConnectionAnswer(licenceTypes.RequestResult, _session.AccessibleLicenceTypes);
    }
    return answer;
  }
  #endregion

  #region private async Task<RefreshAccessibleLicenceTypesAnswer> UpdateAccessibleLicenceTypesWithLicenceAsync(ChangeOrigin changeOrigin)
  /// <summary>
  /// Refreshes accessible licence types and the licence, raising the change events.
  /// </summary>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  private async Task<RefreshAccessibleLicenceTypesAnswer> UpdateAccessibleLicenceTypesWithLicenceAsync(ChangeOrigin changeOrigin)
  {
    var (response, exception) = await RunAsync(() => new RefreshAccessibleLicenceTypesUseCase(_session)
      .ExecuteAsync(new RefreshAccessibleLicenceTypesRequest { ChangeOrigin = changeOrigin }))
      .ConfigureAwait(false);
    var answer = response?.Answer ?? RefreshAccessibleLicenceTypesAnswer.CreateInvalid(exception!);
    if (answer.SuccessfullyUpdate)
    {
      _session.RaiseAccessibleLicenceTypesChanged(new (changeOrigin, _session.AccessibleLicenceTypes));
      var (updateLicenceResponse, _) = await RunAsync(() => new UpdateLicenceUseCase(_session)
        .ExecuteAsync(new UpdateLicenceRequest { ChangeOrigin = changeOrigin }))
        .ConfigureAwait(false);
      if (updateLicenceResponse?.Answer.SuccessfullyUpdated == true)
      {
        _session.RaiseLicenceChanged(new (changeOrigin, _session.LicenceState));
      }
    }
    return answer;
  }
  #endregion

  #region private static async Task<(TResponse? Response, Exception? Exception)> RunAsync<TResponse>(Func<Task<TResponse>> useCase)
  /// <summary>
  /// Runs a use case. Most use cases report a failure by throwing, so a failure is handed back as
  /// the exception the answer carries.
  /// </summary>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  private static async Task<(TResponse? Response, Exception? Exception)> RunAsync<TResponse>(Func<Task<TResponse>> useCase)
    where TResponse : class
  {
    try
    {
      return (await useCase().ConfigureAwait(false), null);
    }
    catch (AggregateException exception)
    {
      // A use case that continues a task fails with the aggregate of the first task's failure.
      return (null, exception.Flatten().InnerException ?? exception);
    }
    catch (Exception exception)
    {
      return (null, exception);
    }
  }
  #endregion

  #region private bool TryReadApiKey(out string? apiKey)
  /// <summary>
  /// Reads the API key from its storage; false when there is none.
  /// </summary>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  private bool TryReadApiKey(out string? apiKey)
  {
    apiKey = _session.ApiKeyStorage.ApiKey;
    return apiKey is not null;
  }
  #endregion

  #region private void OnTokenFileChanged()
  /// <summary>
  /// Used to be notified when a token file is changed.
  /// </summary>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  private void OnTokenFileChanged()
  {
    _session.RaiseTokenChanged(new (ChangeOrigin.File, _session.TokenState));
  }
  #endregion

  #region private void OnApiKeyFileChanged()
  /// <summary>
  /// Used to be notified when a API Key file is changed.
  /// </summary>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  private void OnApiKeyFileChanged()
  {
    // TokenChanged is raised on every API key file change, even when the new key is empty or
    // unreadable.
    _session.RaiseTokenChanged(new (ChangeOrigin.File, _session.TokenState));

    // The read result is ignored. A missing or whitespace key stops after the event above.
    _ = TryReadApiKey(out var apiKey);
    if (!string.IsNullOrWhiteSpace(apiKey))
    {
      if (IsTenDukeRouted())
      {
        // Fire-and-forget from a file-watcher callback. Nothing awaits this task, so its result
        // and any exception are not observed here.
        _ = UpdateAccessibleLicenceTypesAsync();
      }
      else
      {
        // Fire-and-forget as well. Its exceptions, such as ApiKeyNotFoundException, are not
        // observed here.
        _ = AuthenticateWithApiKeyAsync();
      }
    }
  }
  #endregion

  #region public void Dispose()
  /// <summary>
  /// Upper bound for the blocking licence refresh in ThrowIfInvalidTenDukeLicence.
  /// </summary>
  private readonly static TimeSpan ValidationUpdateTimeout = TimeSpan.FromSeconds(10);

  /// <summary>
  /// Releases managed resources held by this instance.
  /// </summary>
  /// <remarks>
  /// Removes the local instance from the per-AppId map so a later <see cref="Initialize"/> with the same AppId creates a new instance.
  /// </remarks>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public void Dispose()
  {
    lock (_instancesLock)
    {
      // The entry is removed only if it still points to this object. Disposing an older instance
      // therefore never evicts a newer one registered under the same AppId.
      if (_instances.TryGetValue(_session.AppId, out var inst) && ReferenceEquals(inst, this))
      {
        _instances.Remove(_session.AppId);
      }
    }

    // The session is disposed outside the lock, after the entry is gone, so GetInstance can no
    // longer hand out this instance.
    _session.Dispose();
  }
  #endregion

  #region internal bool IsTenDukeRouted()

  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal bool IsTenDukeRouted()
  {
    var readResult = TryReadApiKey(out var apiKey);
    // If the API key file cannot be read, the user is treated as not routed. The null-forgiving
    // key is passed on only after a successful read.
    return readResult && _tenDukeService.IsTenDukeRoutedUser(apiKey!, _session.Configuration.AppId);
  }
  #endregion

  #region public bool IsTenDukeRoutedUser(string email)
  /// <summary>
  /// Checks whether this user's email should use TenDuke Auth0 auth rather than IxsatoFlow.
  /// </summary>
  /// <param name="email">User email to check</param>
  /// <returns>True when the email is on the TenDuke route list; otherwise false.</returns>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public bool IsTenDukeRoutedUser(string email)
  {
    return _tenDukeService.IsTenDukeRoutedUser(email, _session.Configuration.AppId);
  }
  #endregion

  #region private void ThrowIfTenDukeRouted(string email)
  /// <summary>
  /// Refuses a sign-in for an email that the migration settings route to TenDuke.
  /// </summary>
  /// <param name="email">Email address to check (login or API key)</param>
  /// <exception cref="InvalidOperationException">When the email is routed to TenDuke</exception>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  private void ThrowIfTenDukeRouted(string email)
  {
    if (!_tenDukeService.IsTenDukeRoutedUser(email, _session.Configuration.AppId))
    {
      return;
    }
    throw new InvalidOperationException($"{email} is routed to ten-duke: sign in there.");
  }
  #endregion

  #region private void ThrowIfInvalidTenDukeLicence()
  /// <summary>
  /// Verifies TenDuke licence.
  /// </summary>
  /// <exception cref="Domain.Exceptions.ApiKeyNotSetException"></exception>
  /// <exception cref="Domain.Exceptions.ApiKeyNotFoundException"></exception>
  [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  private void ThrowIfInvalidTenDukeLicence()
  {
    // First try to use the already loaded licence
    _ = TryReadApiKey(out var apiKey);

    var licence = _session.Licence;
    // A null licence maps to DateTime.MinValue. That value fails the check below,
    // so a missing local licence always takes the API path.
    var licenceExpirationDate = licence?.ExpirationDate ?? DateTime.MinValue;

    // The local licence counts as current only while today's UTC date is strictly before its
    // expiration date. On the expiry day itself the API path below runs. For a licence expiring on
    // day D, a check on D-1 takes this branch and a check on D does not.
    if (licenceExpirationDate != DateTime.MinValue && DateTime.UtcNow.Date < licenceExpirationDate.Date)
    {
      // Licence already loaded and not expired, no need to call API
      _session.ThrowIfInvalidLicence();
      return;
    }
    // When the service says validation is not required for this process, the method returns
    // without any licence check.
    if (!_tenDukeService.RequireValidationForProcessExecution(apiKey!))
    {
      return;
    }
    try
    {
      // Blocks the calling thread for at most ValidationUpdateTimeout (10 seconds). This refreshes
      // the licence types and the licence, and raises the change events. Hitting the timeout
      // surfaces as the TimeoutException caught below.
      var result = AsyncHelper.RunSync(() => UpdateAccessibleLicenceTypesAsync(), ValidationUpdateTimeout);
      if (result.SuccessfullyUpdate)
      {
        _session.ThrowIfInvalidLicence();
      }
      else
      {
        // No loaded licence; API errors only punish the first-launch path when
        // the wrapper explicitly allows first-run fallback.
        if (_tenDukeService.TryGetLastValidationFailure(apiKey!, result.RequestResult, out _))
        {
          return;
        }
        if (_tenDukeService.AllowFirstRunOpenOnValidationFailure())
        {
          return;
        }
        // The refresh result's data becomes the exception payload.
        throw new InvalidLicenceException(result.RequestResult.Data);
      }
    }
    catch (TimeoutException)
    {
      // No loaded licence: surface the timeout to block operation
      throw new InvalidLicenceException(Domain.Codes.ApiEndPointNotReached);
    }
  }
  #endregion
}
