using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.Ports;

/// <summary>
/// Service for managing the orders server.
/// </summary>
public interface IOrderApiService
{
    /// <summary>
    /// When userIds is null, no filter is passed and the server decides the scope.
    /// </summary>
    Task<OrderData[]> GetAsync(Token token, string[] userIds = null);
}
