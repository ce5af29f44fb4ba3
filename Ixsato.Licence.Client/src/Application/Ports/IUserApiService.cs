using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.Ports;

/// <summary>
/// Service for management of the users server.
/// </summary>
public interface IUserApiService
{
    /// <summary>
    /// Accepts a batch of users, so several accounts are created in one call.
    /// </summary>
    Task CreateUsersAsync(CreateUserInfo[] users);
}
