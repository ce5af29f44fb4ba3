/*
 * Wraps each organization route in a blocking and an async method; the blocking ones wait on the
 * async ones with GetAwaiter().GetResult(), so a failure surfaces as its own exception, not an
 * AggregateException. Each async method builds its path from ClientServiceUrl with
 * UrlHelper.Combine, appends any filters as a query string, and hands verb, path, token and body
 * to the inherited SendAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixsato.Licence.ClientServices.REST.Common;
using Ixsato.Licence.Database.Enums;
using Ixsato.Licence.Database.Models;
using Ixsato.Licence.Services.Models;

namespace Ixsato.Licence.Services.Organizations.v_2
{
  /// <summary>
  /// Client of the organization routes of API 2.0 (api/2.0/Organizations), with the calls that
  /// <see cref="ClientServices.REST.OrganizationsClient"/> makes. The token travels in the "Token" header.
  /// </summary>
  [ApiVersion("2.0")]
  public class OrganizationsClient : ClientBase
  {
    /// <summary>
    /// httpClient may be left out; the second base argument is always null here.
    /// </summary>
    public OrganizationsClient(RestApiServiceOptions options, IHttpClient httpClient = null)
      : base(options, null, httpClient)
    {
    }

    public Organization[] Get(string token, int[]? ids, string? searchName, OrganizationRightType[]? rightTypes, int? skip, int? take)
      => GetAsync(token, ids, searchName, rightTypes, skip, take).GetAwaiter().GetResult();

    /// <summary>
    /// Filters left null are dropped from the query by ToQueryString.
    /// </summary>
    public Task<Organization[]> GetAsync(string token, int[]? ids, string? searchName, OrganizationRightType[]? rightTypes, int? skip, int? take)
      => SendAsync<Organization[]>(HttpVerbs.Get, _route() + RestRequest.ToQueryString(new Dictionary<string, object> { { "ids", ids }, { "searchName", searchName }, { "rightTypes", rightTypes }, { "skip", skip }, { "take", take } }), token);

    public Organization Create(string token, OrganizationInfo organizationInfo)
      => CreateAsync(token, organizationInfo).GetAwaiter().GetResult();

    public Task<Organization> CreateAsync(string token, OrganizationInfo organizationInfo)
      => SendAsync<Organization>(HttpVerbs.Post, _route(), token, organizationInfo);

    public Organization Update(string token, int id, OrganizationInfo organizationInfo)
      => UpdateAsync(token, id, organizationInfo).GetAwaiter().GetResult();

    /// <summary>
    /// Combine trims slashes at each join, so if ClientServiceUrl ends in "api/2.0/", id 7 gives
    /// "api/2.0/Organizations/7".
    /// </summary>
    public Task<Organization> UpdateAsync(string token, int id, OrganizationInfo organizationInfo)
      => SendAsync<Organization>(HttpVerbs.Put, UrlHelper.Combine(_route(), id), token, organizationInfo);

    public void Delete(string token, int id)
      => DeleteAsync(token, id).GetAwaiter().GetResult();

    /// <summary>
    /// The answer is read as object and dropped; the returned Task only reports completion or
    /// failure.
    /// </summary>
    public Task DeleteAsync(string token, int id)
      => SendAsync<object>(HttpVerbs.Delete, UrlHelper.Combine(_route(), id), token);

    public User[] GetMembers(string token, int id, string? searchName, int? skip, int? take)
      => GetMembersAsync(token, id, searchName, skip, take).GetAwaiter().GetResult();

    public Task<User[]> GetMembersAsync(string token, int id, string? searchName, int? skip, int? take)
      => SendAsync<User[]>(HttpVerbs.Get, _members(id) + RestRequest.ToQueryString(new Dictionary<string, object> { { "searchName", searchName }, { "skip", skip }, { "take", take } }), token);

    public void AddMember(string token, int id, string userId)
      => AddMemberAsync(token, id, userId).GetAwaiter().GetResult();

    /// <summary>
    /// POST with no body: the user id is the last path segment, appended as it stands after its
    /// leading slashes are trimmed.
    /// </summary>
    public Task AddMemberAsync(string token, int id, string userId)
      => SendAsync<object>(HttpVerbs.Post, UrlHelper.Combine(_members(id), userId), token);

    public void DeleteMember(string token, int id, string userId)
      => DeleteMemberAsync(token, id, userId).GetAwaiter().GetResult();

    public Task DeleteMemberAsync(string token, int id, string userId)
      => SendAsync<object>(HttpVerbs.Delete, UrlHelper.Combine(_members(id), userId), token);

    private string _route() => UrlHelper.Combine(ClientServiceUrl, "Organizations");

    /// <summary>
    /// For id 5 this is the organization route followed by "/5/Members".
    /// </summary>
    private string _members(int id) => UrlHelper.Combine(UrlHelper.Combine(_route(), id), "Members");
  }
}
