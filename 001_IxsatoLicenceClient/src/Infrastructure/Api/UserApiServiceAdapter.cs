using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Infrastructure.Api.Http;
using System.Threading.Tasks;

namespace Ixsato.Licence.Client.Infrastructure.Api;

/// <summary>
/// Registers new users on the server by posting them to this adapter's route base.
/// </summary>
public class UserApiServiceAdapter : RestClientBase, IUserApiService
{
  public async Task CreateUsersAsync(CreateUserInfo[] users)
  {
    // With object as the type argument, the reply body comes back as text and error statuses do
    // not throw, so a failed registration passes silently.
    await ApiPostAsync<object>(users);
  }
}
