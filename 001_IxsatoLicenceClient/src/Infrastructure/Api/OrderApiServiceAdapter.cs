using System.Collections.Specialized;
using Ixsato.Licence.Client.Application.Configuration;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Shared.Tools;

namespace Ixsato.Licence.Client.Infrastructure.Api;

public class OrderApiServiceAdapter : RestClientBase, IOrderApiService
{
  public async Task<OrderData[]> GetAsync(Token token, string[] userIds)
  {
    var url = GetLibraryApiEndpoint() + UrlQuery.Of(
      UrlPath.Of("api/" + token.ClientId + "/orders"),
      QuerySegment.With(Field.Token, token.AccessToken));

    var parameters = new NameValueCollection();
    // Each id becomes its own indexed field. For example, two ids post Field.UserId[0] and
    // Field.UserId[1], in array order. An empty array posts no user fields at all.
    for (var i = 0; i < userIds.Length; i++)
    {
      parameters.Add($"{Field.UserId}[{i}]", userIds[i]);
    }

    return await ExecuteAsync<OrderData[]>(HttpMethod.POST, url, parameters);
  }
}
