/*
 * Checks the licence manager's edge cases on one shared host. It covers config lines the migration
 * reader must drop, licence files that fail to load or hold no entry for this app, API key files
 * refused before any request, and error statuses that reach callers as ApiException. Loading
 * returns a result object, so the tests assert its Exception or success flag rather than catching
 * a throw. The class belongs to the LicenceManager xUnit collection, so it does not run in
 * parallel with other tests in that collection.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Infrastructure.Api.Http;
using Ixsato.Licence.Client.Infrastructure.Networking.Providers;
using Ixsato.Licence.Common.Helpers;
using Xunit;
using ApplicationLicence = Ixsato.Licence.Common.DB.ApplicationLicence;

namespace Security.Tests.Client;

/// <summary>
/// The rules, branches and error paths the licence manager's jobs rest on.
/// </summary>
[Collection("LicenceManager")]
public class LicenceRulesTests(LicenceServerFixture fixture) : LicenceHost(fixture)
{
    [Fact]
    public void TheMigrationFileSkipsBadEntries()
    {
        // Each MigrationEntry line differs from a well-formed one in one way: a non-numeric second
        // field, an unrecognised third field, or only two fields. The first line uses an unknown
        // key. None of them may reach Entries.
        File.WriteAllLines(Path.Combine(FileRoot, "LicenceManagerConfig.lmc"),
        [
            "Unknown = value",
            "MigrationEntry = bad-app@example.test;x;TenDuke",
            "MigrationEntry = bad-target@example.test;1000;Elsewhere",
            "MigrationEntry = short@example.test;TenDuke",
        ]);
        Assert.Empty(new MigrationConfigProvider(FileRoot).GetConfig().Entries);
    }

    [Fact]
    public async Task ABadOrMissingLicenceFileFailsAndOneWithoutThisAppsEntryUnloadsTheLicenceItsTypeAndEnd()
    {
        var bad = Path.Combine(FileRoot, "bad.xml");
        File.WriteAllText(bad, "<not-a-licence-file/>");
        // Neither failure throws from LoadLicenceFileAsync; the exception rides on the result,
        // InvalidOperationException for XML that is not a licence list and FileNotFoundException
        // for the missing path.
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
        // A file that loads but has no entry for AppId clears what the earlier load set: state
        // NotLoaded, type None, DateTime.MinValue, and LicenceNotFoundException instead of
        // InvalidLicenceException.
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
        // A refused key file is not kept as ApiKey.key under FileRoot, and no licence comes of it.
        Assert.False(File.Exists(Path.Combine(FileRoot, "ApiKey.key")));
        Assert.Throws<LicenceNotFoundException>(Manager.ThrowIfInvalidLicence);
    }

    [Fact]
    public async Task AnErrorStatusComesBackAsApiExceptionWithItsStatusWhateverItsBody()
    {
        using (var refused = new RestRequest(Server.BaseUrl).SetVerb(HttpVerbs.GET).SetRoute("/api/user-1/licence/downloadToken"))
            Assert.Equal(HttpStatusCode.Unauthorized, (await Assert.ThrowsAsync<ApiException>(refused.ExecuteAsync<byte[]>)).StatusCode);

        // Port 0 lets the OS pick a free port; the probe is stopped so HttpListener can bind the
        // same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var host = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
        probe.Stop();
        using var listener = new HttpListener { Prefixes = { host + "/" } };
        listener.Start();
        foreach (var body in new[] { "", "<html>Bad gateway</html>" })
            foreach (var send in new Func<RestRequest, Task>[] { r => r.ExecuteAsync<string>(), r => r.ExecuteAsync<byte[]>() })
            {
                using var request = new RestRequest(host).SetVerb(HttpVerbs.GET).SetRoute("/licence");
                // The request is started before GetContextAsync, so it is already waiting when the
                // listener picks it up and answers 502.
                var sent = send(request);
                var context = await listener.GetContextAsync();
                context.Response.StatusCode = 502;
                context.Response.Close(Encoding.UTF8.GetBytes(body), false);
                Assert.Equal(HttpStatusCode.BadGateway, (await Assert.ThrowsAsync<ApiException>(() => sent)).StatusCode);
            }
    }

    private static void WriteLicenceFile(string path, params ApplicationLicence[] licences)
    {
        using var stream = File.Create(path);
        XMLSerializationHelper.Serialize(licences, stream);
    }
}
