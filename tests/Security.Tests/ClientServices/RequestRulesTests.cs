/*
 * Checks how the REST clients build requests and read replies without a network. Each client gets
 * an AnsweringHttpClient as its IHttpClient, which records the last request and its body and
 * returns a canned HttpResponseMessage. Tests then compare the recorded URI, headers and body, or
 * the exception or value the client produced from the reply. The hostname in Options is never
 * contacted, because every request ends in SendAsync.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Ixsato.Licence.ClientServices.REST;
using Ixsato.Licence.ClientServices.REST.Common;
using Ixsato.Licence.ClientServices.REST.Common.Exceptions;
using Ixsato.Licence.Services.Exceptions;
using Ixsato.Licence.Services.Models;
using Xunit;

namespace Security.Tests.ClientServices;

/// <summary>
/// The rules the REST clients' requests rest on: how URLs, queries, headers and bodies are built,
/// how a refused reply is mapped, and how an answer is read.
/// </summary>
public class RequestRulesTests
{
    /// <summary>
    /// The bytes 251, 255, 1 give Base64 +/8B, which holds both + and /. That lets the tests tell
    /// an escaped query value (%2B%2F8B) from the raw header value.
    /// </summary>
    private readonly Token _token = new("user", "user@example.com", DateTime.UtcNow.AddHours(1), true, new byte[] { 251, 255, 1 });

    /// <summary>Answers every request with one reply and keeps the request it was sent.</summary>
    private sealed class AnsweringHttpClient(Func<HttpResponseMessage> reply) : IHttpClient
    {
        public HttpRequestMessage? Request;
        public string? Body;

        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            Request = request;
            // The body is read while the content is still alive. Each send overwrites Request and
            // Body, so tests check them right after the call.
            Body = request.Content is null ? null : await request.Content.ReadAsStringAsync();
            // The factory is called per send, so Answering gives each request a new message. The
            // header test's lambda returns one instance instead.
            return reply();
        }

        /// <summary>
        /// The clients pass here only if they go through SendAsync; any other member throws and
        /// fails the test.
        /// </summary>
        public HttpRequestHeaders DefaultRequestHeaders => throw new NotSupportedException();
        public TimeSpan Timeout { get; set; }
        public Task<HttpResponseMessage> GetAsync(string requestUri) => throw new NotSupportedException();
        public Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content) => throw new NotSupportedException();
        public Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content) => throw new NotSupportedException();
        public Task<HttpResponseMessage> DeleteAsync(string requestUri) => throw new NotSupportedException();
        public void Dispose() { }
    }

    /// <summary>
    /// Defaults to an empty JSON body, which the OK calls here complete with.
    /// </summary>
    private static AnsweringHttpClient Answering(HttpStatusCode status, string body = "", string mediaType = "application/json")
        => new(() => new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, mediaType) });

    private static RestApiServiceOptions Options(string hostname = "http://127.0.0.1:1") => new() { Hostname = hostname };

    [Fact]
    public async Task QueryValuesDoNotDependOnTheCultureAndAreEscaped()
    {
        var http = Answering(HttpStatusCode.OK);
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // Under de-DE a date would format day first with dots. The expected query shows the
            // invariant, month-first form, and finally restores the culture for later code on this
            // thread.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            await new LicencesClient(Options(), http).UseSharedLicenceAsync(_token, 5, new DateTime(2030, 1, 2));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal("?appId=5&expiredDateBorrowShareLicence=01%2F02%2F2030%2000%3A00%3A00", http.Request!.RequestUri!.Query);

        await new GroupsClient(Options(), http).GetAsync(_token, searchName: "Zürich & Co");
        // ü is escaped as its UTF-8 bytes C3 BC, the ampersand as %26 so it cannot split the
        // query, and spaces as %20.
        Assert.Equal("?token=%2B%2F8B&searchName=Z%C3%BCrich%20%26%20Co", http.Request.RequestUri!.Query);

        var users = new UsersClient(Options(), http);
        await users.GetUsersAsync(_token, filter: "R&D");
        // ids is still sent, with an empty value, when none are given, and the & in the filter is
        // escaped.
        Assert.Equal("?ids=&filter=R%26D", http.Request.RequestUri!.Query);
        await users.GetUserIdFromMailAsync(_token, "tom+test@example.test");
        Assert.Equal("?email=tom%2Btest%40example.test", http.Request.RequestUri!.Query);
    }

    [Fact]
    public async Task RequestJoinsHostAndRouteOnceAndCarriesTheTokenInItsHeaderOrQuery()
    {
        var http = Answering(HttpStatusCode.OK, "[]");
        await new LanguagesClient(Options("http://127.0.0.1:1/"), http).GetLanguagesAsync();
        // The host's trailing slash and the route's leading slash are joined into one, and an
        // anonymous call adds no Token header.
        Assert.Equal("http://127.0.0.1:1/api/2.0/Languages", http.Request!.RequestUri!.ToString());
        Assert.False(http.Request.Headers.Contains("Token"));

        await new GroupsClient(Options(), http).GetAsync(_token);
        Assert.Equal("?token=%2B%2F8B", http.Request.RequestUri!.Query);

        await new UsersClient(Options(), http).GetManagersAsync(_token);
        // UsersClient sends the token raw in the Token header, where GroupsClient put it escaped
        // in the query.
        Assert.Equal("+/8B", Assert.Single(http.Request.Headers.GetValues("Token")));
    }

    [Fact]
    public async Task LicencesClientSendsARecordAsBodyAndTheTokenInItsHeader()
    {
        var http = Answering(HttpStatusCode.OK);
        var client = new LicencesClient(Options(), http);

        await client.GenerateLicenceFileAsync(_token, new LicenceFileInfo { PackageId = 2, HardwareId = "hw" });
        Assert.Equal(HttpMethod.Post, http.Request!.Method);
        Assert.Equal("/api/2.0/Licences/GenerateLicenceFile", http.Request.RequestUri!.PathAndQuery);
        Assert.Equal("+/8B", Assert.Single(http.Request.Headers.GetValues("Token")));
        // The record is serialised as JSON with PackageId directly followed by HardwareId.
        Assert.Contains("\"PackageId\":2,\"HardwareId\":\"hw\"", http.Body);
    }

    [Fact]
    public async Task RefusedReplyMapsToTheExceptionOfItsBodyOrHeader()
    {
        var notJson = await Assert.ThrowsAsync<ApiServerException>(() => new LanguagesClient(Options(), Answering(HttpStatusCode.BadGateway, "<html>Bad gateway</html>", "text/html")).GetLanguagesAsync());
        // A non-JSON 5xx body maps to ApiServerException with a generic message built from the
        // code.
        Assert.Equal("Server Error [Code:502]", notJson.Message);

        // JSON without the error shape is treated like no body: a 4xx gives ApiClientException
        // with the status kept.
        var notAnError = await Assert.ThrowsAsync<ApiClientException>(() => new LanguagesClient(Options(), Answering(HttpStatusCode.NotFound, "{\"error\":\"no such route\"}")).GetLanguagesAsync());
        Assert.Equal((HttpStatusCode.NotFound, "Client Error [Code:404]"), (notAnError.StatusCode, notAnError.Message));

        var empty = await Assert.ThrowsAsync<ApiClientException>(() => new AuthenticationClient(Options(), Answering(HttpStatusCode.Forbidden)).LogoutAsync(_token));
        Assert.Equal("Client Error [Code:403]", empty.Message);

        // A body with Message, StatusCode and Type maps to the exception class of that Type and
        // keeps the server's message.
        var typed = await Assert.ThrowsAsync<ApiBadRequestException>(() => new AuthenticationClient(Options(), Answering(HttpStatusCode.BadRequest, "{\"Message\":\"Email 'x' is invalid.\",\"StatusCode\":400,\"Type\":" + (int)ExceptionType.BadRequestException_InvalidEmail + "}")).ForgotPasswordAsync(new ForgotPassword()));
        Assert.Equal("Email 'x' is invalid.", typed.Message);

        // With an empty JSON body, the x-ExceptionMessage header decides the result. An ERROR-
        // prefix yields LicenceException with the prefix removed; other text yields an
        // ApiClientException with the text as is.
        foreach (var (header, type, message) in new[] { ("ERROR-Expired", typeof(LicenceException), "Expired"), ("Order closed", typeof(ApiClientException), "Order closed") })
        {
            var reply = new HttpResponseMessage(HttpStatusCode.Unauthorized) { Content = new StringContent("{}") };
            reply.Headers.Add("x-ExceptionMessage", header);
            var fromHeader = await Assert.ThrowsAnyAsync<ApiException>(() => new LicencesClient(Options(), new AnsweringHttpClient(() => reply)).GetAccessibleLicenceTypeAsync(_token, 5));
            Assert.Equal((type, message), (fromHeader.GetType(), fromHeader.Message));
        }
    }

    [Fact]
    public async Task AnswerIsReadAsTheTypeTheMemberReturns()
    {
        var client = new AuthenticationClient(Options(), Answering(HttpStatusCode.OK, "{\"UserId\":\"u1\",\"IsAccepted\":true}"));
        var token = client.Login(new Authenticate());
        Assert.Equal(("u1", true), (token.UserId, token.IsAccepted));

        Assert.True(new AuthenticationClient(Options(), Answering(HttpStatusCode.OK, "true")).ValidateToken(_token));

        var groups = new GroupsClient(Options(), Answering(HttpStatusCode.OK, "[{\"Id\":1,\"Name\":\"North\",\"OrganizationId\":7}]"));
        // Get, GetGroups and GetGroupsAsync all read the same list, and each send gets a fresh
        // reply.
        foreach (var group in new[] { Assert.Single(groups.Get(_token)), Assert.Single(groups.GetGroups(_token, 4)), Assert.Single(await groups.GetGroupsAsync(_token, 4)) })
            Assert.Equal((1, "North", 7), (group.Id, group.Name, group.OrganizationId));

        var http = new AnsweringHttpClient(() => new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(new byte[] { 7, 8 }) { Headers = { ContentType = new MediaTypeHeaderValue("application/octet-stream") } } });
        // An octet-stream reply is returned as its raw bytes.
        Assert.Equal(new byte[] { 7, 8 }, new UsersClient(Options(), http).DownloadApiKey(_token, "build"));
    }
}
