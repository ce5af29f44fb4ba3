/*
 * Calls every member of the authentication, users, organizations, groups, languages and licences
 * clients against a LicenceServer that answers each request with 401. Through Refused, each call
 * must surface as an ApiException carrying the mapped exception type and a message naming the
 * exact method, path and query the client sent. Synchronous members are wrapped in Task.Run so the
 * same async helper can check them. xUnit builds a new instance per test, so each test starts its
 * own server and Dispose stops it. One test also runs sync calls on a thread whose
 * SynchronizationContext never runs posted work, to show they return instead of hanging.
 */
using System.Net;
using Ixsato.Licence.ClientServices.REST;
using Ixsato.Licence.ClientServices.REST.Common;
using Ixsato.Licence.Database.Enums;
using Ixsato.Licence.Database.Models;
using Ixsato.Licence.Services.Exceptions;
using Ixsato.Licence.Services.Models;
using Stubs;
using Xunit;

namespace Security.Tests.ClientServices;

/// <summary>
/// Every job of the REST clients, built as a caller builds them, against the stand-in licence
/// server, which refuses: the 401 comes back as the exception it maps to, with the server's
/// message naming the request the client sent.
/// </summary>
public sealed class ClientJobTests : IDisposable
{
    private readonly LicenceServer _server = LicenceServer.Start();
    /// <summary>
    /// The token bytes 1, 2, 3 appear in GroupsClient queries as their Base64 form AQID.
    /// </summary>
    private readonly Token _token = new("user", "user@example.com", DateTime.UtcNow.AddHours(1), true, new byte[] { 1, 2, 3 });

    /// <summary>
    /// A getter, so each client gets its own options object pointing at this test's server.
    /// </summary>
    private RestApiServiceOptions Options => new() { Hostname = _server.BaseUrl };

    public void Dispose() => _server.Dispose();

    /// <summary>
    /// ThrowsAnyAsync also accepts ApiException subclasses. CreateResponse turns the exception back
    /// into a status and type for comparison. The exact message check catches any change in route
    /// casing, parameter order or escaping.
    /// </summary>
    private static async Task Refused(string request, Func<Task> call)
    {
        var exception = await Assert.ThrowsAnyAsync<ApiException>(call);
        var response = exception.CreateResponse();
        Assert.Equal((HttpStatusCode.Unauthorized, (ExceptionType)LicenceServer.UnauthorizedExceptionType), (response.StatusCode, response.Type));
        Assert.Equal($"The licence server refuses {request}.", exception.Message);
    }

    [Fact]
    public async Task SignInAndPasswords()
    {
        var client = new AuthenticationClient(Options);
        // Login is synchronous; Task.Run moves its exception into the returned task so Refused can
        // await it.
        await Refused("POST /api/2.0/Authentication/Login", () => Task.Run(() => client.Login(new Authenticate { Login = "user", Password = "secret" })));
        await Refused("POST /api/2.0/Authentication/Login", () => client.LoginAsync(new Authenticate()));
        await Refused("POST /api/2.0/Authentication/AcceptAgreement", () => client.AcceptAgreementAsync(_token));
        await Refused("POST /api/2.0/Authentication/Logout", () => client.LogoutAsync(_token));
        await Refused("POST /api/2.0/Authentication/ValidateToken", () => Task.Run(() => client.ValidateToken(_token)));
        await Refused("POST /api/2.0/Authentication/ChangePassword", () => client.ChangePasswordAsync(_token, new ChangePassword()));
        await Refused("POST /api/2.0/Authentication/ForgotPassword", () => client.ForgotPasswordAsync(new ForgotPassword()));
        await Refused("POST /api/2.0/Authentication/ResetPassword", () => client.ResetPasswordAsync(new ResetPassword()));
        await Refused("POST /api/2.0/Authentication/ResetUserPassword", () => client.ResetUserPasswordAsync(_token, new ResetUserPassword()));
    }

    [Fact]
    public async Task Users()
    {
        var client = new UsersClient(Options);
        await Refused("GET /api/v2/users/u1", () => client.GetUserAsync(_token, "u1"));
        // UsersClient repeats ids= once per id and writes booleans as True, while
        // OrganizationsClient and GroupsClient join ids with commas.
        await Refused("GET /api/v2/users?ids=a&ids=b&includeClients=True&take=5", () => Task.Run(() => client.GetUsers(_token, new[] { "a", "b" }, includeClients: true, take: 5)));
        await Refused("GET /api/v2/users/managers", () => client.GetManagersAsync(_token));
        // The @ in the address is escaped as %40.
        await Refused("GET /api/v2/users/userIdFromMail?email=x%40example.com", () => client.GetUserIdFromMailAsync(_token, "x@example.com"));
        // CreateUsersAsync takes no token, like ForgotPasswordAsync above, and is refused all the
        // same.
        await Refused("POST /api/v2/users", () => client.CreateUsersAsync(new[] { new CreateUserInfo() }));
        await Refused("PUT /api/v2/users/u1", () => client.UpdateUserAsync(_token, "u1", new UserUpdateInfo()));
        await Refused("DELETE /api/v2/users/u1/links", () => client.RemoveUserLinkAsync(_token, "u1"));
        // Removing roles uses PUT to a role/delete route rather than DELETE.
        await Refused("PUT /api/v2/users/u1/role/delete", () => client.RemoveUserRoleAsync(_token, "u1", new[] { RoleType.Client }));
        await Refused("GET /api/v2/users/hardware/h1", () => client.GetHardwareAsync(_token, "h1"));
        // With a user id the key route names that user; RevokeApiKeyAsync and DownloadApiKey,
        // called without one, use my.
        await Refused("POST /api/v2/users/u2/apiKeys/build", () => client.GenerateApiKeyAsync(_token, "build", new ApiKeyInfo(), "u2"));
        await Refused("DELETE /api/v2/users/my/apiKeys/revoke/build", () => client.RevokeApiKeyAsync(_token, "build"));
        await Refused("GET /api/v2/users/my/apiKeys/build/download", () => Task.Run(() => client.DownloadApiKey(_token, "build")));
    }

    [Fact]
    public async Task Rights()
    {
        var rights = new Dictionary<OrganizationRightType, RightAccess> { { OrganizationRightType.Administration, RightAccess.Allowed } };
        var users = new UsersClient(Options);
        await Refused("GET /api/rights/users/u1", () => users.GetUserRightsAsync(_token, "u1"));
        await Refused("POST /api/rights/groups/3?overwrite=True", () => Task.Run(() => users.SetGroupRights(_token, 3, new Dictionary<RightType, RightAccess>(), true)));
        var organizations = new OrganizationsClient(Options);
        // The id passed as U1 is expected as u1 in the reported path.
        await Refused("GET /api/organizations/7/user-rights/u1", () => Task.Run(() => organizations.GetUserRights(_token, 7, "U1")));
        await Refused("GET /api/organizations/7/groups/rights", () => Task.Run(() => organizations.GetGroupsWithRights(_token, 7)));
        // This route is expected with Organizations capitalised, unlike the lowercase
        // organizations routes above, so the message keeps the casing as sent.
        await Refused("PUT /api/Organizations/7/group-rights/3", () => organizations.SetGroupRightsAsync(_token, 7, 3, rights));
    }

    [Fact]
    public async Task Organizations()
    {
        var client = new OrganizationsClient(Options);
        // Only the parameters given appear: take is set and skip is left out, and GetMembersAsync
        // below shows the reverse.
        await Refused("GET /api/2.0/Organizations?ids=1,2&searchName=North&take=10", () => client.GetAsync(_token, new[] { 1, 2 }, "North", take: 10));
        await Refused("POST /api/2.0/Organizations", () => client.CreateAsync(_token, new OrganizationInfo { Name = "North" }));
        await Refused("PUT /api/2.0/Organizations/7", () => Task.Run(() => client.Update(_token, 7, new OrganizationInfo())));
        await Refused("DELETE /api/2.0/Organizations/7", () => client.DeleteAsync(_token, 7));
        await Refused("GET /api/2.0/Organizations/7/Members?skip=20", () => client.GetMembersAsync(_token, 7, skip: 20));
        await Refused("POST /api/2.0/Organizations/7/Members/u1", () => client.AddMemberAsync(_token, 7, "u1"));
        await Refused("DELETE /api/2.0/Organizations/7/Members/u1", () => client.DeleteMemberAsync(_token, 7, "u1"));
    }

    [Fact]
    public async Task Groups()
    {
        var client = new GroupsClient(Options);
        // GroupsClient puts the token first in the query on every route, and includeChildren
        // appears as False.
        await Refused("GET /api/2.0/Groups?token=AQID&ids=1,2&includeChildren=False", () => client.GetAsync(_token, new[] { 1, 2 }, includeChildren: false));
        await Refused("POST /api/2.0/Groups?token=AQID", () => client.CreateAsync(_token, new GroupInfo { Name = "Team" }));
        await Refused("PUT /api/2.0/Groups/4?token=AQID", () => client.UpdateAsync(_token, 4, new GroupInfo()));
        await Refused("DELETE /api/2.0/Groups/4?token=AQID", () => client.DeleteAsync(_token, 4));
        await Refused("GET /api/2.0/Groups/4/Members?token=AQID&searchName=Ann", () => client.GetMembersAsync(_token, 4, "Ann"));
        await Refused("POST /api/2.0/Groups/4/Members/u1?token=AQID", () => client.AddMemberAsync(_token, 4, "u1"));
        await Refused("GET /api/2.0/Groups/4/Groups?token=AQID", () => client.GetGroupsAsync(_token, 4));
        await Refused("DELETE /api/2.0/Groups/4/Groups/9?token=AQID", () => client.DeleteGroupAsync(_token, 4, 9));
    }

    /// <summary>A UI thread's context: what is posted to it waits for its thread, which is blocked in the call.</summary>
    private sealed class BlockedThreadContext : SynchronizationContext
    {
        /// <summary>
        /// Posted callbacks are dropped, so a continuation that resumes on the captured context
        /// never runs, and a sync call waiting on it would block for good.
        /// </summary>
        public override void Post(SendOrPostCallback d, object? state) { }
    }

    [Fact]
    public void SyncCallsFromAThreadWithASynchronizationContextReturn()
    {
        var errors = new Exception?[2];
        var thread = new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(new BlockedThreadContext());
            // The raw RestRequest wraps the ApiException in another exception, so the assertion
            // below looks at InnerException. GroupsClient.Get throws ApiException itself.
            errors[0] = Record.Exception(() => new RestRequest(_server.BaseUrl).SetRoute("api/2.0/Languages").Execute<object>());
            errors[1] = Record.Exception(() => new GroupsClient(Options).Get(_token));
        }) { IsBackground = true };
        thread.Start();
        // Join returning false within 20 seconds would mean a call blocked on a dropped
        // continuation.
        Assert.True(thread.Join(TimeSpan.FromSeconds(20)));
        Assert.IsAssignableFrom<ApiException>(errors[0]?.InnerException);
        Assert.IsAssignableFrom<ApiException>(errors[1]);
    }

    [Fact]
    public async Task Languages()
    {
        var client = new LanguagesClient(Options);
        await Refused("GET /api/2.0/Languages", () => client.GetLanguagesAsync());
    }

    [Fact]
    public async Task Licences()
    {
        var client = new LicencesClient(Options);
        await Refused("GET /api/2.0/Licences/Get?ids=1&includeUser=True", () => client.GetAsync(_token, new[] { 1 }, includeUser: true));
        await Refused("GET /api/2.0/Licences/GetLicenceToken?appId=5&licenceType=Single", () => client.GetLicenceTokenAsync(_token, 5, LicenceType.Single));
        await Refused("GET /api/2.0/Licences/GetAccessibleLicenceType?appId=5", () => client.GetAccessibleLicenceTypeAsync(_token, 5));
        await Refused("POST /api/2.0/Licences/CreateHardwareLicence?orderId=1&hardwareId=hw&hardwareName=Desk", () => Task.Run(() => client.CreateHardwareLicence(_token, 1, "hw", "Desk")));
        await Refused("POST /api/2.0/Licences/CreateLicence?orderId=1&userId=u1", () => client.CreateLicenceAsync(_token, 1, "u1"));
        await Refused("DELETE /api/2.0/Licences/RemoveLicence?orderId=1&userId=u1&hardwareId=hw", () => client.RemoveLicenceAsync(_token, 1, "u1", "hw"));
        await Refused("POST /api/2.0/Licences/GenerateLicenceFile", () => client.GenerateLicenceFileAsync(_token, new LicenceFileInfo { PackageId = 2 }));
        // The date is written in invariant form, month first with a 24-hour time, then escaped:
        // slashes as %2F, the space as %20, colons as %3A.
        await Refused("PUT /api/2.0/Licences/UseSharedLicence?appId=5&expiredDateBorrowShareLicence=01%2F02%2F2030%2000%3A00%3A00",
            () => client.UseSharedLicenceAsync(_token, 5, new DateTime(2030, 1, 2)));
        // Releasing uses PUT on the bare Licences route with only appId.
        await Refused("PUT /api/2.0/Licences?appId=5", () => client.ReleaseSharedLicenceAsync(_token, 5));
    }
}
