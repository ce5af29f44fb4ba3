using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Infrastructure.Api;
using Ixsato.Licence.Client.Infrastructure.Api.Http;
using System.Threading.Tasks;

namespace Ixsato.Licence.Client.Infrastructure.ApiGateway;

/// <summary>
/// Registers new users on the server by posting them to this adapter's route base.
/// </summary>
public class UserApiService : RestClientBase, IUserApiService
{
  public UserApiService() : base(ApiConfiguration.Options, "api/users", string.Empty)
  {
  }

  public async Task CreateUsersAsync(CreateUserInfo[] users)
  {
    // With string as the type argument, the reply body comes back as text and an error status
    // throws, so a refused registration reaches the caller.
    await ApiPostAsync<string>(users);
  }
}
