using Ixsato.Licence.Client;
using ApplicationLicence = Ixsato.Licence.Common.DB.ApplicationLicence;
using Ixsato.Licence.Common.Helpers;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Events;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Infrastructure.Storage;
using Xunit;

namespace Security.Tests.Client;

/// <summary>
/// Each job of the licence manager, as a host calls it, against the licence server that refuses.
/// </summary>
[Collection("LicenceManager")]
public class LicenceManagerJobsTests(LicenceServerFixture fixture) : LicenceHost(fixture)
{
    [Fact]
    public void OneInstancePerApplicationIdUntilDisposed()
    {
        // The first read of Manager calls Initialize. After that, GetInstance hands back that same
        // object for AppId and null for any other id, and once the manager is disposed it gives
        // null for AppId too.
        var manager = Manager;
        Assert.Same(manager, LicenceManager.GetInstance(AppId));
        Assert.Null(LicenceManager.GetInstance(AppId + 1));
        manager.Dispose();
        Assert.Null(LicenceManager.GetInstance(AppId));
        using var next = LicenceManager.Initialize(new Configuration(FileRoot), new NoLicenceValidator());
        Assert.NotSame(manager, next);

        // The expected names tie app id 1000 to Licence.key and give app id 42 a numbered file,
        // Licence.42.key.
        var folder = LicenceManager.SourceDirectoryPath;
        Assert.Equal(
            [Path.Combine(folder, "RefreshToken.key"), Path.Combine(folder, "Licence.key"), Path.Combine(folder, "Licence.42.key"), Path.Combine(folder, "ApiKey.key")],
            [LicenceManager.TokenFilePath, LicenceManager.GetLicenceFilePath(1000), LicenceManager.GetLicenceFilePath(42), LicenceManager.ApiKeyFilePath]);
    }

    [Fact]
    public async Task SignInWithLoginOrApiKeyIsRefusedAndStaysDisconnected()
    {
        // AssertRefused accepts the ApiException either on its own or as the inner exception of an
        // IxsatoException.
        AssertRefused((await Manager.ConnectionAsync("user@example.test", "secret")).Exception);
        var answer = await Manager.ConnectionAsync("api-key-1", true, true);
        Assert.False(answer.SuccessfullyConnected);
        AssertRefused(answer.Exception);

        // After both refusals the manager still holds no session: no token state, no login and no
        // valid token.
        Assert.Equal((TokenState.None, null, false), (Manager.TokenState, Manager.Login, Manager.IsValidToken));
    }

    [Fact]
    public async Task SignInThroughTheBrowserRunsTheLoginSessionThenIsRefusedAndTheDaysLogFileHoldsItsLine()
    {
        var answer = await Manager.ConnectionAsync("user@example.test");

        Assert.False(answer.SuccessfullyConnected);
        AssertRefused(answer.Exception);
        Assert.Equal(TokenState.None, Manager.TokenState);
        Manager.Dispose();
        // The log file is named after the current UTC day, so the test looks in today's file.
        var log = Path.Combine(LicenceManager.LogsDirectoryPath, $"NewLicenceSystem_{DateTime.UtcNow:yyyy-MM-dd}.log");
        Assert.Contains($"Sign in at {Server.BaseUrl}/login-sessions/", File.ReadAllText(log));
    }

    [Fact]
    public async Task CreatingAnAccountIsRefused()
    {
        var answer = await Manager.CreateAccountAsync("new@example.test");

        Assert.False(answer.SuccessfullyCreateAccount);
        AssertRefused(answer.Exception);
    }

    [Fact]
    public async Task CheckingTheConnectionTakesUpTheStoredTokenWhichTheServerRefuses()
    {
        // With no stored token, the asynchronous check returns TokenNotSetException in its answer,
        // while CheckConnection throws it.
        var noToken = await Manager.VerifConnectionAsync();
        Assert.IsType<TokenNotSetException>(noToken.Exception);
        Assert.Throws<TokenNotSetException>(Manager.CheckConnection);

        LeaveSignInToken();
        var tokenChanged = new TaskCompletionSource<TokenChangedEventArgs>();
        Manager.TokenChanged += (_, e) => tokenChanged.TrySetResult(e);
        // The call passes ChangeOrigin.User, yet the TokenChanged event asserted below reports
        // ChangeOrigin.Internal for taking up the stored token.
        var answer = await Manager.VerifConnectionAsync(ChangeOrigin.User, true, true);
        Assert.Equal("user@example.test", Manager.Login);
        // WaitAsync limits the wait to 5 seconds, so an event that never comes makes the test fail
        // instead of hang.
        Assert.Equal(ChangeOrigin.Internal, (await tokenChanged.Task.WaitAsync(TimeSpan.FromSeconds(5))).ChangeOrigin);

        Assert.False(answer.SuccessfullyConnected);
        AssertRefused(answer.Exception);
        Assert.Equal(LicenceState.NotLoaded, Manager.LicenceState);
    }

    [Fact]
    public async Task DisconnectingEndsTheSessionEvenWhenTheServerRefusesTheLogout()
    {
        LeaveSignInToken();
        // Taking up the stored token first gives DisconnectAsync a session to end.
        Manager.CheckConnection();
        var disconnected = new TaskCompletionSource();
        Manager.DisconnectionEvent += (_, _) => disconnected.TrySetResult();

        var answer = await Manager.DisconnectAsync();

        Assert.False(answer.SuccessfullyDisconnected);
        AssertRefused(answer.Exception);
        // The answer reports a failure because the server refused, but the session is still
        // cleared in memory and a fresh TokenStorage finds no token.
        await disconnected.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal((TokenState.None, null), (Manager.TokenState, Manager.Login));
        Assert.Null(new TokenStorage(AppId).Token);
    }

    [Fact]
    public async Task LicenceRequestsAreRefusedAndRaiseNoChangeEvent()
    {
        LeaveSignInToken();
        Manager.CheckConnection();
        var changes = 0;
        // Interlocked is used because the change events may be raised on another thread.
        Manager.AccessibleLicenceTypesChanged += (_, _) => Interlocked.Increment(ref changes);
        Manager.LicenceChanged += (_, _) => Interlocked.Increment(ref changes);

        var types = await Manager.UpdateAccessibleLicenceTypesAsync();
        Assert.False(types.SuccessfullyUpdate);
        AssertRefused(types.Exception);
        AssertRefused((await Manager.UpdateAccessibleLicenceTypesAsync(ChangeOrigin.User, false)).Exception);
        var licence = await Manager.UpdateLicenceAsync();
        Assert.False(licence.SuccessfullyUpdated);
        AssertRefused(licence.Exception);
        AssertRefused((await Manager.UpdateLicenceAsync(ChangeOrigin.User)).Exception);
        var borrow = await Manager.BorrowShareLicenceAsync(DateTime.Today.AddDays(3));
        Assert.False(borrow.SuccessfullyBorrow);
        AssertRefused(borrow.Exception);
        var release = await Manager.ReleaseBorrowShareLicenceAsync();
        Assert.False(release.SuccessfullyRelease);
        AssertRefused(release.Exception);

        // The 300 ms pause gives a late change event time to arrive before the count is checked.
        Thread.Sleep(300);
        Assert.Equal(0, changes);
        // The failed updates leave the accessible types at their default single entry, None.
        Assert.Equal([LicenceType.None], Manager.AccessibleLicenceTypes);
        Assert.False(Manager.IsBorrowShareLicence);
        Assert.Throws<LicenceNotFoundException>(Manager.ThrowIfInvalidLicence);
    }

    [Fact]
    public async Task LoadingALicenceFileStoresItsEntryWhichTheValidatorRefuses()
    {
        var path = Path.Combine(FileRoot, "export.xml");
        // The export holds two entries: one for another app id with buffer [9], and one for AppId
        // with buffer [1, 2, 3].
        using (var stream = File.Create(path))
            XMLSerializationHelper.Serialize(new[] { new ApplicationLicence(AppId + 1, "other", [9]), new ApplicationLicence(AppId, "user-1", [1, 2, 3]) }, stream);
        var licenceChanged = new TaskCompletionSource<LicenceChangedEventArgs>();
        LeaveSignInToken();
        Manager.CheckConnection();
        // The validator reports "Share" for the Type field, and the manager reads that as
        // LicenceType.Share.
        Validator.Fields["Type"] = "Share";
        Manager.LicenceChanged += (_, e) => licenceChanged.TrySetResult(e);

        var answer = await Manager.LoadLicenceFileAsync(path);

        Assert.True(answer.SuccessfullyLoaded);
        Assert.Equal(ChangeOrigin.File, (await licenceChanged.Task.WaitAsync(TimeSpan.FromSeconds(5))).ChangeOrigin);
        // The state is Invalid because NoLicenceValidator never reports IsLicensed.
        Assert.Equal(LicenceState.Invalid, Manager.LicenceState);
        Assert.Equal(LicenceType.Share, Manager.LicenceType);
        Assert.True(Manager.TryGetCustomField("Type", out var type) && type == "Share");
        // Only the entry for AppId is written to Licence.key in the data folder.
        Assert.Equal([1, 2, 3], new Ixsato.Licence.Common.Licence.LicenceFile(Path.Combine(FileRoot, "Licence.key"), new object()).LicenceBuffer);
        Assert.Equal("Invalid", Assert.Throws<InvalidLicenceException>(Manager.ThrowIfInvalidLicence).Code);
    }

    [Fact]
    public async Task LoadingAnApiKeyFileTakesItAsTheApplicationsKeyAndSignsInWithIt()
    {
        var path = Path.Combine(FileRoot, "export.key");
        // WriteApiKeyFile writes to a .tmp file and then moves it into place, so the file never
        // appears half written.
        WriteApiKeyFile(path, "api-key-2");
        var tokenChanged = new TaskCompletionSource<TokenChangedEventArgs>();
        Manager.TokenChanged += (_, e) => tokenChanged.TrySetResult(e);

        var result = await Manager.LoadApiKeyFileAsync(path);

        Assert.True(result.Success, result.Exception?.ToString());
        // The key file is stored byte for byte as ApiKey.key.
        Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(Path.Combine(FileRoot, "ApiKey.key")));
        Assert.Equal(ChangeOrigin.File, (await tokenChanged.Task.WaitAsync(TimeSpan.FromSeconds(5))).ChangeOrigin);
        // The token state stays None because the server refuses the sign-in with the key.
        Assert.Equal(TokenState.None, Manager.TokenState);
    }

    [Fact]
    public void WithNoLicenceTheCheckThrowsAndTheStateReadsEmpty()
    {
        Assert.Throws<LicenceNotFoundException>(Manager.ThrowIfInvalidLicence);
        // With no licence loaded, TryGetCustomField returns false even though the validator holds
        // the field.
        Validator.Fields["Type"] = "Trial";
        Assert.False(Manager.TryGetCustomField("Type", out _));
    }

    [Fact]
    public async Task ARoutedUsersLicenceCheckGoesToTheRefreshWhichIsRefused()
    {
        Assert.True(Manager.IsTenDukeRoutedUser(RoutedUser.ToUpperInvariant()));
        Assert.False(Manager.IsTenDukeRoutedUser("legacy@example.test"));
        Assert.False(Manager.IsTenDukeRoutedUser("nobody@example.test"));
        await Assert.ThrowsAsync<InvalidOperationException>(() => Manager.CreateAccountAsync(RoutedUser));

        WriteApiKeyFile(Path.Combine(FileRoot, "ApiKey.key"), RoutedUser);
        // Eventually polls every 20 ms for up to 5 seconds until the licence check throws
        // InvalidLicenceException after the key file is written into the data folder.
        Assert.True(Eventually(() => Assert.ThrowsAny<Exception>(Manager.ThrowIfInvalidLicence) is InvalidLicenceException));
    }
}
