/*
 * Signs a user in with Auth0 through the system browser using the authorization-code flow with
 * PKCE, and gets or refreshes tokens over HTTP. A browser login makes a state value and a code
 * verifier, listens on the redirect URL with HttpListener and opens the authorize URL. It then
 * waits for a single callback and, if its state matches, trades the code and verifier for tokens
 * at /oauth/token. In the browser flow every failure, exceptions included, comes back as an
 * Auth0TokenResult with IsSuccess false. RefreshAccessTokenAsync has no catch, so its exceptions
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Infrastructure.Security;

public class Auth0Service : IAuth0Service
{
    private readonly string _clientId;

    /// <summary>
    /// Only the client id is kept: the Auth0 URL comes with each call, from the migration settings.
    /// </summary>
    public Auth0Service(int appId, string clientId, string domain, string audience)
    {
        _clientId = clientId;
    }

    public async Task<Auth0TokenResult> AuthenticateWithBrowserAsync(
        string auth0BaseUrl,
        string redirectUrl,
        string? loginHint,
        string licensedItem,
        CancellationToken cancellationToken = default(CancellationToken))
    {
        // 32 hex digits with no dashes; the callback must return it unchanged or the login is
        // refused.
        var state = Guid.NewGuid().ToString("N");
        var codeVerifier = GenerateCodeVerifier();
        var codeChallenge = GenerateCodeChallenge(codeVerifier);
        var listener = new HttpListener();
        // HttpListener requires the prefix to end in a slash. The listener starts before the
        // browser opens, so the redirect cannot arrive with nobody listening.
        listener.Prefixes.Add(redirectUrl);
        listener.Start();

        try
        {
            // The licensed item is sent as the audience; a null login hint is left out inside
            // BuildAuthorizeUrl.
            var loginUrl = BuildAuthorizeUrl(auth0BaseUrl, redirectUrl, codeChallenge, state, loginHint!, licensedItem);
            // Off Windows no browser is opened, and the call waits for the timeout unless
            // something else opens the URL.
            if (OperatingSystem.IsWindows())
            {
                global::System.Diagnostics.Process.Start(new global::System.Diagnostics.ProcessStartInfo
                {
                    FileName = loginUrl,
                    UseShellExecute = true
                });
            }

            var contextTask = listener.GetContextAsync();
            // A cancelled token ends the delay early, so cancellation also returns the timed-out
            // message.
            var completedTask = await Task.WhenAny(contextTask, Task.Delay(TimeSpan.FromMinutes(5), cancellationToken)).ConfigureAwait(false);
            if (completedTask != contextTask)
            {
                return new Auth0TokenResult
                {
                    IsSuccess = false,
                    ErrorMessage = "Authentication timed out. Please try again."
                };
            }

            var context = await contextTask.ConfigureAwait(false);
            // The page is sent before the query is checked, so the browser gets it even when the
            // login fails.
            var responseHtml = GetCallbackResponseHtml();
            var responseBytes = System.Text.Encoding.UTF8.GetBytes(responseHtml);
            context.Response.StatusCode = 200;
            context.Response.ContentType = "text/html";
            context.Response.ContentLength64 = responseBytes.Length;
            await context.Response.OutputStream.WriteAsync(responseBytes).ConfigureAwait(false);
            context.Response.Close();

            var queryString = context.Request.QueryString;
            var code = queryString["code"];
            var incomingState = queryString["state"];
            var error = queryString["error"];
            var errorDescription = queryString["error_description"];

            // An error from Auth0 is reported before the state check, as the error code and its
            // description separated by a colon.
            if (!string.IsNullOrWhiteSpace(error))
            {
                return new Auth0TokenResult
                {
                    IsSuccess = false,
                    ErrorMessage = $"{error}: {errorDescription}"
                };
            }

            if (string.IsNullOrWhiteSpace(code) || !string.Equals(incomingState, state, StringComparison.Ordinal))
            {
                return new Auth0TokenResult
                {
                    IsSuccess = false,
                    ErrorMessage = "Invalid OAuth callback state or missing authorization code."
                };
            }

            // Only one request is served; the finally block stops the listener once the exchange
            // returns.
            return await ExchangeCodeForTokensAsync(auth0BaseUrl, code, codeVerifier, redirectUrl, licensedItem).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            return new Auth0TokenResult
            {
                IsSuccess = false,
                ErrorMessage = ex.Message
            };
        }
        finally
        {
            listener.Stop();
            listener.Close();
        }
    }

    public async Task<Auth0TokenResult> RefreshAccessTokenAsync(
        string auth0BaseUrl,
        string refreshToken,
        string licensedItem)
    {
        using var http = new HttpClient();
        var content = new FormUrlEncodedContent(new[]
        {
            new KeyValuePair<string?, string?>("grant_type", "refresh_token"),
            new KeyValuePair<string?, string?>("client_id", _clientId),
            new KeyValuePair<string?, string?>("refresh_token", refreshToken)
        });

        // A failure status gives a failed result with the status code and raw body; transport
        // errors throw to the caller.
        var response = await http.PostAsync($"{auth0BaseUrl}/oauth/token", content).ConfigureAwait(false);
        var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return new Auth0TokenResult
            {
                IsSuccess = false,
                ErrorMessage = $"Auth0 token refresh failed with status {(int)response.StatusCode}: {responseContent}"
            };
        }

        dynamic json = Newtonsoft.Json.JsonConvert.DeserializeObject(responseContent);
        // No RefreshToken is set on a refresh result; a missing expires_in gives an expiry one
        // hour from now, the same as an expires_in of 3600.
        return new Auth0TokenResult
        {
            IsSuccess = true,
            AccessToken = (string)json.access_token,
            TokenType = (string)json.token_type,
            ExpiresAt = (int?)json.expires_in is int seconds
                ? DateTimeOffset.UtcNow.AddSeconds(seconds)
                : DateTimeOffset.UtcNow.AddMinutes(60)
        };
    }

    private async Task<Auth0TokenResult> ExchangeCodeForTokensAsync(
        string auth0BaseUrl,
        string code,
        string codeVerifier,
        string redirectUrl,
        string licensedItem)
    {
        using var http = new HttpClient();
        var content = new FormUrlEncodedContent(new[]
        {
            new KeyValuePair<string?, string?>("grant_type", "authorization_code"),
            new KeyValuePair<string?, string?>("client_id", _clientId),
            new KeyValuePair<string?, string?>("code_verifier", codeVerifier),
            new KeyValuePair<string?, string?>("code", code),
            new KeyValuePair<string?, string?>("redirect_uri", redirectUrl)
        });

        // Auth0 accepts the code only with the verifier whose hash went out as code_challenge.
        var response = await http.PostAsync($"{auth0BaseUrl}/oauth/token", content).ConfigureAwait(false);
        var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return new Auth0TokenResult
            {
                IsSuccess = false,
                ErrorMessage = $"Auth0 token exchange failed with status {(int)response.StatusCode}: {responseContent}"
            };
        }

        dynamic json = Newtonsoft.Json.JsonConvert.DeserializeObject(responseContent);
        return new Auth0TokenResult
        {
            IsSuccess = true,
            AccessToken = (string)json.access_token,
            RefreshToken = (string)json.refresh_token,
            TokenType = (string)json.token_type,
            ExpiresAt = (int?)json.expires_in is int seconds
                ? DateTimeOffset.UtcNow.AddSeconds(seconds)
                : DateTimeOffset.UtcNow.AddMinutes(60)
        };
    }

    private string BuildAuthorizeUrl(
        string auth0BaseUrl,
        string redirectUrl,
        string codeChallenge,
        string state,
        string loginHint,
        string audience)
    {
        // State and challenge are already URL-safe; the redirect and login hint are
        // percent-escaped, while client id and audience go in as given, and offline_access asks
        // for a refresh token.
        var parts = new[]
        {
            $"{auth0BaseUrl}/authorize?response_type=code",
            $"client_id={_clientId}",
            $"audience={audience}",
            "scope=openid%20profile%20offline_access",
            $"redirect_uri={Uri.EscapeDataString(redirectUrl)}",
            $"code_challenge={codeChallenge}",
            "code_challenge_method=S256",
            $"state={state}"
        };

        if (!string.IsNullOrWhiteSpace(loginHint))
        {
            parts = parts.Concat(new[] { $"login_hint={Uri.EscapeDataString(loginHint)}" }).ToArray();
        }

        return string.Join("&", parts);
    }

    private static string GenerateCodeVerifier()
    {
        var bytes = new byte[32];
        RandomNumberGenerator.Fill(bytes);
        // 32 bytes make 44 Base64 characters, one of them '=' padding, so the verifier is 43
        // characters.
        return Base64UrlEncode(bytes);
    }

    private static string GenerateCodeChallenge(string codeVerifier)
    {
        using var sha = SHA256.Create();
        // S256 challenge: the SHA-256 of the verifier's ASCII bytes, Base64url-encoded, which is
        // 43 characters for the 32-byte hash.
        var hash = sha.ComputeHash(System.Text.Encoding.ASCII.GetBytes(codeVerifier));
        return Base64UrlEncode(hash);
    }

    private static string Base64UrlEncode(byte[] input)
    {
        // Padding is removed and '+' and '/' become '-' and '_'; for example, bytes FB FF give
        // "+/8=" and then "-_8".
        return Convert.ToBase64String(input)
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');
    }

    private static string GetCallbackResponseHtml()
    {
        // The page holds only a script that closes the window, so the user sees no message.
        return @"<html><body><script>window.close();</script></body></html>";
    }
}
