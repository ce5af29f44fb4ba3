using Ixsato.Licence.Client.Application.Helpers;
using Ixsato.Licence.Client.Application.UseCases.LoadApiKeyFile;
using Ixsato.Licence.Client.Domain.Answers;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Infrastructure.Networking.Providers;
using Ixsato.Licence.Common.Helpers;
using Xunit;
using ApplicationLicence = Ixsato.Licence.Common.DB.ApplicationLicence;
using RequestResult = Ixsato.Licence.Common.Licence.RequestResult;
using UpdateAccessibleLicenceTypesAnswer = Ixsato.Licence.Common.Licence.UpdateAccessibleLicenceTypesAnswer;

namespace Security.Tests.Client;

/// <summary>
/// The rules, branches and error paths the licence manager's jobs rest on.
/// </summary>
[Collection("LicenceManager")]
public class LicenceRulesTests(LicenceServerFixture fixture) : LicenceHost(fixture)
{
    [Fact]
    public void AResultsFailureCarriesItsDataElseItsExceptionIntoTheAnswers()
    {
        var refusal = new ApiException(200, 401, "refused");
        Assert.Null(RequestResult.SuccessfulResult("done").ErrorMessage);
        Assert.Equal("code", RequestResult.BadRequestResult("code", refusal).ErrorMessage);
        Assert.Equal("refused", new RequestResult(false, refusal).ErrorMessage);

        var connection = new ConnectionAnswer(RequestResult.BadRequestResult("code", refusal), [LicenceType.Share]);
        Assert.Equal((false, refusal, LicenceType.Share), (connection.SuccessfullyConnected, connection.Exception, connection.AccessibleLicenceTypes.Single()));
        var types = UpdateAccessibleLicenceTypesAnswer.CreateInvalid(refusal);
        Assert.Equal((false, refusal, "refused"), (types.RequestResult.Success, types.RequestResult.Exception, types.RequestResult.ErrorMessage));
        var apiKey = new LoadApiKeyFileResponse(false, "missing", refusal).ToRequestResult();
        Assert.Equal((false, refusal, "missing"), (apiKey.Success, apiKey.Exception, apiKey.Data));
    }

    [Fact]
    public void OnlyAConnectedValidOnlineOrLockedTokenCanOperate()
    {
        Assert.Equal(
            [TokenState.Connected, TokenState.Valid, TokenState.Online, TokenState.Locked],
            Enum.GetValues<TokenState>().Where(state => state.CanOperate()));
    }

    [Fact]
    public void RunSyncGivesTheResultRethrowsTheFailureAsItIsAndTimesOut()
    {
        Assert.Equal(7, AsyncHelper.RunSync(() => Task.FromResult(7), TimeSpan.FromSeconds(5)));
        Assert.Throws<InvalidLicenceException>(() => AsyncHelper.RunSync<int>(() => throw new InvalidLicenceException("x"), TimeSpan.FromSeconds(5)));
        Assert.Throws<TimeoutException>(() => AsyncHelper.RunSync(async () => { await Task.Delay(5000); return 7; }, TimeSpan.FromMilliseconds(100)));
    }

    [Fact]
    public void TheMigrationFileRoutesByEmailAndAppIdAndSkipsBadEntries()
    {
        var path = Path.Combine(FileRoot, "LicenceManagerConfig.lmc");
        File.Delete(path);
        var provider = new MigrationConfigProvider(FileRoot);
        Assert.False(provider.IsConfigPresent);
        Assert.Equal(MigrationTarget.Legacy, provider.GetTargetForUser(RoutedUser, AppId));

        File.WriteAllLines(path,
        [
            "BffBaseUrl=http://127.0.0.1:1/bff",
            "LicenceServerUrl = http://127.0.0.1:1/a",
            "AlmServerUrl = http://127.0.0.1:1/b",
            "Unknown = value",
            "MigrationEntry = bad-app@example.test;x;TenDuke",
            "MigrationEntry = bad-target@example.test;1000;Elsewhere",
            "MigrationEntry = short@example.test;TenDuke",
            "MigrationEntry = A@Example.Test ; 1000 ; tenduke",
        ]);
        var config = provider.GetConfig();
        Assert.True(provider.IsConfigPresent);
        Assert.Equal(("http://127.0.0.1:1/bff", "http://127.0.0.1:1/bff", "http://127.0.0.1:1/b"), (config.BffBaseUrl, provider.LoginApiUrl, config.LicenceServerUrl));
        Assert.Equal("A@Example.Test", config.Entries.Single().Email);
        Assert.Equal(MigrationTarget.TenDuke, provider.GetTargetForUser("a@example.test", 1000));
        Assert.Equal(MigrationTarget.Legacy, provider.GetTargetForUser("a@example.test", 1001));
    }

    [Fact]
    public async Task ABadOrMissingLicenceFileFailsAndOneWithoutThisAppsEntryUnloadsTheLicenceItsTypeAndEnd()
    {
        var bad = Path.Combine(FileRoot, "bad.xml");
        File.WriteAllText(bad, "<not-a-licence-file/>");
        Assert.IsType<InvalidOperationException>((await Manager.LoadLicenceFileAsync(bad)).Exception);
        Assert.IsType<FileNotFoundException>((await Manager.LoadLicenceFileAsync(Path.Combine(FileRoot, "missing.xml"))).Exception);

        LeaveSignInToken();
        Manager.CheckConnection();
        (Validator.Fields["Type"], Validator.ExpirationDate) = ("Trial", new DateTime(2030, 1, 2));
        var path = Path.Combine(FileRoot, "licences.xml");
        WriteLicenceFile(path, new ApplicationLicence(AppId, "user-1", [1, 2, 3]));
        Assert.True((await Manager.LoadLicenceFileAsync(path)).SuccessfullyLoaded);
        Assert.Equal((LicenceState.Invalid, true, LicenceType.Trial, new DateTime(2030, 1, 2)), (Manager.LicenceState, Manager.IsTrialLicence, Manager.LicenceType, Manager.LicenceExpirationDate));
        Assert.Throws<InvalidLicenceException>(Manager.ThrowIfInvalidLicence);
        WriteLicenceFile(path, new ApplicationLicence(AppId + 1, "user-1", [1, 2, 3]));
        Assert.True((await Manager.LoadLicenceFileAsync(path)).SuccessfullyLoaded);
        Assert.Equal((LicenceState.NotLoaded, false, LicenceType.None, DateTime.MinValue), (Manager.LicenceState, Manager.IsTrialLicence, Manager.LicenceType, Manager.LicenceExpirationDate));
        Assert.Throws<LicenceNotFoundException>(Manager.ThrowIfInvalidLicence);
    }

    [Fact]
    public async Task AMissingEmptyOrPlainTextApiKeyFileIsRefusedBeforeAnyRequest()
    {
        await Assert.ThrowsAsync<ApiKeyNotFoundException>(() => Manager.AuthenticateWithApiKeyAsync());
        var empty = Path.Combine(FileRoot, "empty.key");
        File.WriteAllBytes(empty, []);
        var text = Path.Combine(FileRoot, "text.key");
        File.WriteAllText(text, "not an API key");
        foreach (var file in new[] { empty, text })
        {
            var result = await Manager.LoadApiKeyFileAsync(file);
            Assert.False(result.Success);
            Assert.IsType<ApiKeyNotFoundException>(result.Exception.InnerException);
        }
        Assert.False(File.Exists(Path.Combine(FileRoot, "ApiKey.key")));
        Assert.Throws<LicenceNotFoundException>(Manager.ThrowIfInvalidLicence);
    }

    private static void WriteLicenceFile(string path, params ApplicationLicence[] licences)
    {
        using var stream = File.Create(path);
        XMLSerializationHelper.Serialize(licences, stream);
    }
}
