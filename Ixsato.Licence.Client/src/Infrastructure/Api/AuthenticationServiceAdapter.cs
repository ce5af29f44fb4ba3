/*
 * Signs a user in, signs them out and checks tokens, each by a POST through the RestClientBase
 * helpers. LoginAsync sends the credentials as form fields to the library endpoint and returns the
 * server's token after stamping it locally. LogoutAsync and ValidateTokenAsync send no body; they
 * pass the access token in the query string of the authentication endpoint.
 */
using System.Collections.Specialized;
using Ixsato.Licence.Client.Application.Configuration;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Infrastructure.Api;
using Ixsato.Licence.Client.Shared.Tools;
using HttpMethod = Ixsato.Licence.Client.Infrastructure.Api.Http.HttpVerbs;

namespace Ixsato.Licence.Client.Infrastructure.Security;

public class JwtAuthenticationService : RestClientBase, IAuthenticationService
{
  public JwtAuthenticationService() : base(ApiConfiguration.Options, string.Empty, string.Empty)
  {
  }

  public async Task<Token> LoginAsync(Authenticate authenticate)
  {
    var url = GetLibraryApiEndpoint() + UrlQuery.Of(UrlPath.Of("authenticate/login"));

    // All three fields are added whatever authenticate holds, so any unset one is posted as its
    // null value.
    var parameters = new NameValueCollection
    {
      { Field.Username, authenticate.Login },
      { Field.Password, authenticate.Password },
      { Field.ApiKey, authenticate.ApiKey }
    };

    // The server's token names neither: one signed in with a login and password or an API key is
    // a web token (a stand-alone one comes only from a token file), got from this server.
    var token = await ExecuteAsync<Token>(HttpMethod.POST, url, parameters);
    token.Type = TokenType.Web;
    // Stores the same library endpoint the login was posted to, not the authentication endpoint
    // that logout and validation use.
    token.Host = GetLibraryApiEndpoint();
    return token;
  }

  public async Task LogoutAsync(Token token)
  {
    var url = GetAuthenticationApiEndpoint() + UrlQuery.Of(
      UrlPath.Of("authenticate/logout"),
      QuerySegment.With(Field.Token, token.AccessToken));

    await ExecuteAsync(HttpMethod.POST, url);
  }

  public async Task<bool> ValidateTokenAsync(Token token)
  {
    var url = GetAuthenticationApiEndpoint() + UrlQuery.Of(
      UrlPath.Of("authenticate/validate"),
      QuerySegment.With(Field.Token, token.AccessToken));

    // The result is only what ExecuteAsync deserializes from the reply as a bool.
    return await ExecuteAsync<bool>(HttpMethod.POST, url);
  }
}
