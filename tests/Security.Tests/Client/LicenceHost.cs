using System.Runtime.Serialization.Formatters.Binary;
using Ixsato.Licence.Client;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Infrastructure.Api;
using Ixsato.Licence.Client.Infrastructure.Api.Http;
using Ixsato.Licence.Client.Infrastructure.Storage;
using Xunit;
using ApiKey = Ixsato.Licence.Database.Models.ApiKey;

namespace Security.Tests.Client;

// The library keeps one manager per app id, one token file (LicenceManager.TokenFilePath) and one
// ApiConfiguration: its test classes run one after the other.
[CollectionDefinition("LicenceManager")]
public class LicenceManagerCollection : ICollectionFixture<LicenceServerFixture>;

/// <summary>
/// The licence-server stand-in, started once; a token file already on the machine is put aside.
/// </summary>
public sealed class LicenceServerFixture : IDisposable
{
    private readonly string _tokenFileAside = LicenceManager.TokenFilePath + ".aside";

    public Stubs.LicenceServer Server { get; } = Stubs.LicenceServer.Start(0);

    public LicenceServerFixture()
    {
        if (File.Exists(LicenceManager.TokenFilePath))
            File.Move(LicenceManager.TokenFilePath, _tokenFileAside, true);
    }

    public void Dispose()
    {
        Server.Dispose();
        File.Delete(LicenceManager.TokenFilePath);
        if (File.Exists(_tokenFileAside))
            File.Move(_tokenFileAside, LicenceManager.TokenFilePath);
    }
}

/// <summary>
/// What a host does before it calls the manager: its settings point at the stand-in, its data files
/// sit in a fresh folder, and its validator accepts no licence.
/// </summary>
public abstract class LicenceHost : IDisposable
{
    public const int AppId = 1000;
    public const string RoutedUser = "routed@example.test";

    protected readonly Stubs.LicenceServer Server;
    protected readonly string FileRoot = Directory.CreateTempSubdirectory("licence-client-").FullName;
    private LicenceManager? _manager;

    protected LicenceHost(LicenceServerFixture fixture)
    {
        Server = fixture.Server;
        File.Delete(LicenceManager.TokenFilePath);
        ApiConfiguration.Options = new RestApiServiceOptions { Hostname = Server.BaseUrl, ConnectionTimeout = 10000 };
        File.WriteAllLines(Path.Combine(FileRoot, "LicenceManagerConfig.lmc"),
        [
            $"BffBaseUrl = {Server.BaseUrl}",
            $"TenDukeUrl = {Server.BaseUrl}",
            $"RedirectUrl = {Server.BaseUrl}/callback",
            $"MigrationEntry = {RoutedUser};{AppId};TenDuke",
            $"MigrationEntry = legacy@example.test;{AppId};Legacy",
        ]);
    }

    /// <summary>The manager as the host builds it (built on first use).</summary>
    protected NoLicenceValidator Validator { get; } = new();
    protected LicenceManager Manager => _manager ??= LicenceManager.Initialize(new Configuration(FileRoot), Validator);

    /// <summary>A token left in the token file by an earlier sign-in, so requests reach the server.</summary>
    protected static void LeaveSignInToken()
    {
        var storage = new TokenStorage(AppId)
        {
            Token = new Token("user-1", "user@example.test", DateTime.Now.AddDays(1), true, [1, 2, 3]),
            TokenState = TokenState.Connected,
            TokenType = TokenType.StandAlone,
        };
        storage.Save();
        storage.StopFileWatcher();
    }

    protected static void AssertRefused(Exception? exception)
    {
        var refusal = Assert.IsType<ApiException>(exception is IxsatoException ? exception.InnerException : exception);
        Assert.Equal((System.Net.HttpStatusCode.Unauthorized, ExceptionType.UnauthorizedException_Default), (refusal.StatusCode, refusal.ExceptionType));
    }

    protected static void WriteApiKeyFile(string path, string key)
    {
        using (var stream = File.Create(path + ".tmp"))
            new BinaryFormatter().Serialize(stream, new ApiKey { Name = "tests", ApiKeyData = key });
        File.Move(path + ".tmp", path, true);
    }

    protected static bool Eventually(Func<bool> condition, int seconds = 5)
    {
        for (var end = DateTime.UtcNow.AddSeconds(seconds); !condition(); Thread.Sleep(20))
            if (DateTime.UtcNow > end)
                return false;
        return true;
    }

    public void Dispose()
    {
        _manager?.Dispose();
        Directory.Delete(FileRoot, true);
    }

    protected sealed record Configuration(string? FileRoot) : ILicenceConfiguration
    {
        public int AppId => LicenceHost.AppId;
        public string ShopURL => "https://shop.example.test";
        public string ShopText => "Buy a licence";
        public string LicensedItem => "Security.Tests";
        public string ClientId => "security-tests";
        public string Domain => "127.0.0.1";
        public string Audience => "licence-api";
    }

    /// <summary>Accepts no licence: nothing loaded is ever licensed.</summary>
    protected sealed class NoLicenceValidator : ILicenceValidator
    {
        public bool IsLicensed => false;
        public DateTime ExpirationDate { get; set; } = DateTime.MinValue;
        public string LicenceHardwareId => string.Empty;
        public void LoadLicense(byte[] buffer) { }
        public string GetHardwareId() => "test-machine";
        public string GetKeyValue(string key) => null!;
        public Dictionary<string, string> Fields { get; } = new();
        public bool TryGetKeyValue(string key, out string value) => Fields.TryGetValue(key, out value!);
        public string GetDiagnosticInfo() => null!;
    }
}
