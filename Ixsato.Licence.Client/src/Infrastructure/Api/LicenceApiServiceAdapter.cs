/*
 * Calls the licence endpoint for one user's licences, building every URL as that endpoint plus an
 * api path that embeds token.UserId, with the access token in the query string. The two GET calls
 * put all their arguments in the query string and read the reply as raw bytes or as an array of
 * licence types. The three POST calls send their remaining arguments as form fields. Both
 * CreateHardwareLicenceAsync, which returns a LicenceInfo, and the shared-licence calls depend on
 * the same token fields, so a token without UserId or AccessToken yields a malformed path or
 * query.
 */
using System.Collections.Specialized;
using Ixsato.Licence.Client.Application.Configuration;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Infrastructure.Api;
using Ixsato.Licence.Client.Shared.Tools;
using HttpMethod = Ixsato.Licence.Client.Infrastructure.Api.Http.HttpVerbs;

namespace Ixsato.Licence.Client.Infrastructure.ApiGateway;

public class LicenceApiService : RestClientBase, ILicenceApiService
{
  public LicenceApiService() : base(ApiConfiguration.Options, string.Empty, string.Empty)
  {
  }

  /// <summary>
  /// The licence type goes in the query as its integer enum value, not its name, and the reply
  /// comes back as bytes without being read as text or JSON.
  /// </summary>
  public async Task<byte[]> GetLicenceTokenAsync(Token token, int appId, LicenceType licenceType)
  {
    var url = GetLicenceApiEndpoint() + UrlQuery.Of(
      UrlPath.Of("api/" + token.UserId + "/licence/downloadToken"),
      QuerySegment.With(Field.Token, token.AccessToken),
      QuerySegment.With(Field.AppId, appId),
      QuerySegment.With(Field.LicenceType, (int)licenceType));

    return await ExecuteAsync<byte[]>(HttpMethod.GET, url);
  }

  public async Task<LicenceType[]> GetAccessibleLicenceTypeAsync(Token token, int appId)
  {
    var url = GetLicenceApiEndpoint() + UrlQuery.Of(
      UrlPath.Of("api/" + token.UserId + "/licence/accessibleLicenceTypes"),
      QuerySegment.With(Field.Token, token.AccessToken),
      QuerySegment.With(Field.AppId, appId));

    return await ExecuteAsync<LicenceType[]>(HttpMethod.GET, url);
  }

  public async Task UseSharedLicenceAsync(Token token, int appId, DateTime expirationDate)
  {
    var url = GetLicenceApiEndpoint() + UrlQuery.Of(
      UrlPath.Of("api/" + token.UserId + "/licence/useSharedLicence"),
      QuerySegment.With(Field.Token, token.AccessToken));

    // The expiration date is sent as date only in yyyy-MM-dd form, so any time part is lost; a
    // value at 14:30 posts just its year, month and day.
    var parameters = new NameValueCollection
    {
      { Field.AppId, appId.ToString() },
      { Field.ExpirationDate, expirationDate.ToString("yyyy-MM-dd") }
    };

    await ExecuteAsync(HttpMethod.POST, url, parameters);
  }

  public async Task ReleaseSharedLicenceAsync(Token token, int appId)
  {
    var url = GetLicenceApiEndpoint() + UrlQuery.Of(
      UrlPath.Of("api/" + token.UserId + "/licence/releaseSharedLicence"),
      QuerySegment.With(Field.Token, token.AccessToken));

    // Posts only the app id, unlike UseSharedLicenceAsync, which also posts an expiration date.
    var parameters = new NameValueCollection
    {
      { Field.AppId, appId.ToString() }
    };

    await ExecuteAsync(HttpMethod.POST, url, parameters);
  }

  public async Task<LicenceInfo> CreateHardwareLicenceAsync(Token token, int orderId, string hardwareId, string hardwareName)
  {
    var url = GetLicenceApiEndpoint() + UrlQuery.Of(
      UrlPath.Of("api/" + token.UserId + "/licence/createHardwareLicence"),
      QuerySegment.With(Field.Token, token.AccessToken));

    // The order id is turned into a string here, while the hardware id and name are posted as
    // given.
    var parameters = new NameValueCollection
    {
      { Field.OrderId, orderId.ToString() },
      { Field.HardwareId, hardwareId },
      { Field.HardwareName, hardwareName }
    };

    return await ExecuteAsync<LicenceInfo>(HttpMethod.POST, url, parameters);
  }
}
