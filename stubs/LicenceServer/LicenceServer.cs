// Stand-in for the servers the client talks to and that can't be had here: the licence REST API
// (Ixsato.Licence.Client's Infrastructure/Api adapters, the Ixsato.Licence.ClientServices.REST
// clients), the 10Duke licence API, the BFF login-sessions API and Auth0. It stands in for a
// licence server, so it always refuses: every path but the sign-in routes answers 401 with the
// error body the clients read
// ({Message, StatusCode, Type}, Type 200 = UnauthorizedException_Default). The sign-in services
// are a plain stand-in: they hand out random tokens and take back only the ones they handed out.
// It grants no licence, no key.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Web;

namespace Stubs;

/// <summary>
/// An HTTP server on 127.0.0.1 that refuses every licence request. Start it with
/// <see cref="Start"/>, point the client settings at <see cref="BaseUrl"/>, and stop it with
/// <see cref="Stop"/> or <see cref="Dispose"/>.
/// </summary>
public sealed class LicenceServer : IDisposable
{
    /// <summary>The unauthorized type the clients map to their unauthorized exception.</summary>
    public const int UnauthorizedExceptionType = 200;

    private readonly HttpListener _listener;
    private readonly ConcurrentDictionary<string, DateTime> _pollingTokens = new();
    private readonly ConcurrentDictionary<string, (string Challenge, string RedirectUri)> _authorizationCodes = new();
    private readonly ConcurrentDictionary<string, bool> _refreshTokens = new();

    private LicenceServer(HttpListener listener, int port)
    {
        _listener = listener;
        Port = port;
    }

    /// <summary>The port it listens on.</summary>
    public int Port { get; }

    /// <summary>The address to put in the client settings, without a trailing slash, e.g. "http://127.0.0.1:5000".</summary>
    public string BaseUrl => $"http://127.0.0.1:{Port}";

    /// <summary>Starts listening on 127.0.0.1 and the given port; 0 picks a free one.</summary>
    public static LicenceServer Start(int port = 0)
    {
        for (int attempt = 1; ; attempt++)
        {
            int chosen = port != 0 ? port : FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{chosen}/");
            try
            {
                listener.Start();
            }
            catch (HttpListenerException) when (port == 0 && attempt < 5)
            {
                // Another process took the free port between the probe and the start.
                listener.Close();
                continue;
            }

            var server = new LicenceServer(listener, chosen);
            _ = Task.Run(server.ServeAsync);
            return server;
        }
    }

    public void Stop()
    {
        if (_listener.IsListening)
            _listener.Stop();
        _listener.Close();
    }

    public void Dispose() => Stop();

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }
            catch (HttpListenerException)
            {
                continue;
            }
            _ = Task.Run(() => Answer(context));
        }
    }

    private void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        string path = request.Url!.AbsolutePath.TrimEnd('/');
        string body;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            body = reader.ReadToEnd();

        var (status, answer) = (request.HttpMethod, path) switch
        {
            ("POST", var p) when p.EndsWith("/auth/login-sessions/exchange") => ExchangePollingToken(body),
            ("POST", var p) when p.EndsWith("/auth/login-sessions") => CreateLoginSession(),
            ("GET", var p) when p.EndsWith("/authorize") => Authorize(context),
            ("POST", var p) when p.EndsWith("/oauth/token") => IssueToken(HttpUtility.ParseQueryString(body)),
            _ => Refuse($"The licence server refuses {request.HttpMethod} {request.Url.PathAndQuery}."),
        };

        var response = context.Response;
        response.StatusCode = status;
        if (answer != null)
        {
            byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(answer);
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes);
        }
        response.Close();
    }

    private static (int, object?) Refuse(string message)
        => (401, new { Message = message, StatusCode = 401, Type = UnauthorizedExceptionType });

    private static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

    #region BFF login sessions

    private (int, object?) CreateLoginSession()
    {
        string loginSessionId = NewToken();
        string pollingToken = NewToken();
        DateTime expiresAt = DateTime.UtcNow.AddMinutes(10);
        _pollingTokens[pollingToken] = expiresAt;
        return (200, new
        {
            loginSessionId,
            pollingToken,
            authorizeUrl = $"{BaseUrl}/login-sessions/{loginSessionId}",
            pollIntervalSeconds = 2,
            expiresAt,
        });
    }

    private (int, object?) ExchangePollingToken(string body)
    {
        string? pollingToken = null;
        try
        {
            using var json = JsonDocument.Parse(body);
            if (json.RootElement.TryGetProperty("pollingToken", out var value))
                pollingToken = value.GetString();
        }
        catch (JsonException)
        {
        }

        // A polling token is exchanged once, before it expires.
        if (pollingToken == null || !_pollingTokens.TryRemove(pollingToken, out DateTime expiresAt) || expiresAt < DateTime.UtcNow)
            return Refuse("Unknown or expired polling token.");

        return (200, new { status = "approved", apiSessionId = NewToken(), message = (string?)null });
    }

    #endregion

    #region Auth0

    private (int, object?) Authorize(HttpListenerContext context)
    {
        var query = context.Request.QueryString;
        string? redirectUri = query["redirect_uri"];
        string? challenge = query["code_challenge"];
        if (string.IsNullOrEmpty(redirectUri) || string.IsNullOrEmpty(challenge))
            return Refuse("redirect_uri and code_challenge are required.");

        string code = NewToken();
        _authorizationCodes[code] = (challenge, redirectUri);
        context.Response.RedirectLocation = $"{redirectUri}?code={code}&state={Uri.EscapeDataString(query["state"] ?? string.Empty)}";
        return (302, null);
    }

    private (int, object?) IssueToken(System.Collections.Specialized.NameValueCollection form)
    {
        switch (form["grant_type"])
        {
            case "authorization_code":
                // The code is used once, by the holder of the verifier whose hash was sent to /authorize.
                if (form["code"] is not string code || !_authorizationCodes.TryRemove(code, out var grant)
                    || grant.RedirectUri != form["redirect_uri"]
                    || grant.Challenge != Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(form["code_verifier"] ?? string.Empty))))
                    return Refuse("invalid_grant: unknown code or wrong code_verifier.");
                string refreshToken = NewToken();
                _refreshTokens[refreshToken] = true;
                return (200, new { access_token = NewToken(), refresh_token = refreshToken, token_type = "Bearer", expires_in = 3600 });

            case "refresh_token":
                if (form["refresh_token"] is not string refresh || !_refreshTokens.ContainsKey(refresh))
                    return Refuse("invalid_grant: unknown refresh token.");
                return (200, new { access_token = NewToken(), token_type = "Bearer", expires_in = 3600 });

            default:
                return Refuse($"unsupported_grant_type: {form["grant_type"]}.");
        }
    }

    private static string Base64Url(byte[] bytes)
        => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    #endregion
}
