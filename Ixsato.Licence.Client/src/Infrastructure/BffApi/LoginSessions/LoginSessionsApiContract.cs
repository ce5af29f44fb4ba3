/*
 * Collects the route strings, request property name and authorization header parts of the
 * login-sessions API, and builds the bearer header value from a session id.
 */
namespace Ixsato.Licence.Client.Infrastructure.BffApi.LoginSessions
{
    public static class LoginSessionsApiContract
    {
        public const string CreateLoginSessionRoute = "auth/login-sessions";
        public const string ExchangePollingTokenRoute = "auth/login-sessions/exchange";
        public const string ExchangePollingTokenPropertyName = "pollingToken";
        public const string AuthorizationHeaderName = "Authorization";
        public const string AuthorizationScheme = "Bearer";

        public static string BuildAuthorizationHeaderValue(string apiSessionId)
        {
            // For example, "abc" gives "Bearer abc". A null id gives "Bearer " with a trailing
            // space.
            return AuthorizationScheme + " " + apiSessionId;
        }
    }
}
