using System.Collections.Specialized;
using Ixsato.Licence.Client.Application.Configuration;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Infrastructure.Api;
using Ixsato.Licence.Client.Shared.Tools;
using HttpMethod = Ixsato.Licence.Client.Infrastructure.Api.Http.HttpVerbs;

namespace Ixsato.Licence.Client.Infrastructure.ApiGateway;

public class OrderApiService : RestClientBase, IOrderApiService
{
  public OrderApiService() : base(ApiConfiguration.Options, string.Empty, string.Empty)
  {
  }

  public async Task<OrderData[]> GetAsync(Token token, string[]? userIds = null)
  {
    var url = GetLibraryApiEndpoint() + UrlQuery.Of(
      UrlPath.Of("api/" + token.UserId + "/orders"),
      QuerySegment.With(Field.Token, token.AccessToken));

    var parameters = new NameValueCollection();
    userIds ??= [];
    // Each id becomes its own indexed field. For example, two ids post Field.UserId[0] and
    // Field.UserId[1], in array order. A null or empty array posts no user fields at all.
    for (var i = 0; i < userIds.Length; i++)
    {
      parameters.Add($"{Field.UserId}[{i}]", userIds[i]);
    }

    return await ExecuteAsync<OrderData[]>(HttpMethod.POST, url, parameters);
  }
}
