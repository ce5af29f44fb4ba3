/*
 * Wraps the user and group rights endpoints of a REST service, giving each operation as a blocking
 * and an awaitable pair that build the same request. Each method forms a relative path under
 * "rights/users" or "rights/groups" and passes it with the caller's token to the inherited
 * GetRequestMessage. It then hands the message to the inherited Send or SendAsync, which produce
 * the typed result. Right keys are typed by the TRightEnum chosen by the concrete subclass, so one
 * base serves different right sets.
 */
using Ixsato.Licence.Database.Enums;
using Ixsato.Licence.Database.Models;
using Ixsato.Licence.Services.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Ixsato.Licence.ClientServices.REST
{
  public abstract class RightClientBase<TRightEnum> : Common.ClientBase
  {
    /// <summary>
    /// Passes options, route base and the optional HTTP client straight to the base class; a null
    /// client is forwarded unchanged, so its handling is up to the base.
    /// </summary>
    protected RightClientBase(Common.RestApiServiceOptions options, string routeBase, Common.IHttpClient httpClient = null)
      : base(options, routeBase, httpClient)
    {
    }

    #region Users

    [MethodImpl(MethodImplOptions.NoInlining)]
    public User[] GetUsersWithRights(Token token)
    {
      // The response body is read as a User array; the async twin below uses the same path, so
      // change both together.
      string url = $"rights/users";
      HttpRequestMessage request = GetRequestMessage(HttpMethod.Get, url, token);

      return Send<User[]>(request);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public async Task<User[]> GetUsersWithRightsAsync(Token token)
    {
      string url = $"rights/users";
      HttpRequestMessage request = GetRequestMessage(HttpMethod.Get, url, token);

      return await SendAsync<User[]>(request);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IDictionary<TRightEnum, RightAccess> GetUserRights(Token token, string userId)
    {
      string url = $"rights/users/{userId}";
      HttpRequestMessage request = GetRequestMessage(HttpMethod.Get, url, token);

      // The reply is read as a concrete Dictionary and returned through the IDictionary interface,
      // keyed by the subclass's enum type.
      return Send<Dictionary<TRightEnum, RightAccess>>(request);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public async Task<IDictionary<TRightEnum, RightAccess>> GetUserRightsAsync(Token token, string userId)
    {
      string url = $"rights/users/{userId}";
      HttpRequestMessage request = GetRequestMessage(HttpMethod.Get, url, token);

      return await SendAsync<Dictionary<TRightEnum, RightAccess>>(request);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetUserRights(Token token, string userId, IDictionary<TRightEnum, RightAccess> rights, bool? overwrite = null)
    {
      string url = $"rights/users/{userId}";
      // The query string is added only when overwrite is set, so null sends no overwrite parameter
      // at all; user "u1" with false gives "rights/users/u1?overwrite=False", since a bool formats
      // as True or False.
      if (overwrite.HasValue)
        url += $"?overwrite={overwrite.Value}";
      // The rights map goes along as the POST body through the four-argument GetRequestMessage
      // overload.
      HttpRequestMessage request = GetRequestMessage(HttpMethod.Post, url, token, rights);

      Send(request);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public async Task SetUserRightsAsync(Token token, string userId, IDictionary<TRightEnum, RightAccess> rights, bool? overwrite = null)
    {
      string url = $"rights/users/{userId}";
      if (overwrite.HasValue)
        url += $"?overwrite={overwrite.Value}";
      HttpRequestMessage request = GetRequestMessage(HttpMethod.Post, url, token, rights);

      await SendAsync(request);
    }

    #endregion

    #region Groups

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Group[] GetGroupsWithRights(Token token)
    {
      string url = $"rights/groups";
      HttpRequestMessage request = GetRequestMessage(HttpMethod.Get, url, token);

      return Send<Group[]>(request);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public async Task<Group[]> GetGroupsWithRightsAsync(Token token)
    {
      string url = $"rights/groups";
      HttpRequestMessage request = GetRequestMessage(HttpMethod.Get, url, token);

      return await SendAsync<Group[]>(request);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IDictionary<TRightEnum, RightAccess> GetGroupRights(Token token, int groupId)
    {
      // Groups are addressed by integer id, unlike users, whose string id is placed in the path as
      // given.
      string url = $"rights/groups/{groupId}";
      HttpRequestMessage request = GetRequestMessage(HttpMethod.Get, url, token);

      return Send<Dictionary<TRightEnum, RightAccess>>(request);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public async Task<IDictionary<TRightEnum, RightAccess>> GetGroupRightsAsync(Token token, int groupId)
    {
      string url = $"rights/groups/{groupId}";
      HttpRequestMessage request = GetRequestMessage(HttpMethod.Get, url, token);

      return await SendAsync<Dictionary<TRightEnum, RightAccess>>(request);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetGroupRights(Token token, int groupId, IDictionary<TRightEnum, RightAccess> rights, bool? overwrite = null)
    {
      string url = $"rights/groups/{groupId}";
      // Same optional overwrite rule as for users: group 7 with true gives
      // "rights/groups/7?overwrite=True".
      if (overwrite.HasValue)
        url += $"?overwrite={overwrite.Value}";
      HttpRequestMessage request = GetRequestMessage(HttpMethod.Post, url, token, rights);

      Send(request);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public async Task SetGroupRightsAsync(Token token, int groupId, IDictionary<TRightEnum, RightAccess> rights, bool? overwrite = null)
    {
      string url = $"rights/groups/{groupId}";
      if (overwrite.HasValue)
        url += $"?overwrite={overwrite.Value}";
      HttpRequestMessage request = GetRequestMessage(HttpMethod.Post, url, token, rights);

      // Only completion is awaited; no result comes back to the caller.
      await SendAsync(request);
    }

    #endregion
  }
}
