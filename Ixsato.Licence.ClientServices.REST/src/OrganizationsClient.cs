using System.ComponentModel;
using System.Threading.Tasks;
using Ixsato.Licence.ClientServices.REST.Common;
using Ixsato.Licence.Database.Enums;
using Ixsato.Licence.Database.Models;
using Ixsato.Licence.Services.Models;

namespace Ixsato.Licence.ClientServices.REST
{
  /// <summary>
  /// Organizations client.
  /// </summary>
  [ApiVersion("2.0")]
  public class OrganizationsClient : EntityRightClientBase<OrganizationRightType>
  {
    /// <summary>
    /// A client of the organization calls under api/2.0 on the host the options name.
    /// </summary>
    public OrganizationsClient(RestApiServiceOptions options, IHttpClient httpClient = null)
      : base(options, null, httpClient)
    {
    }

    /// <summary>
    /// Gets the organizations.
    /// </summary>
    /// <remarks>
    /// Call is only available for organization readers and admins.
    /// </remarks>
    /// <param name="token">Key used for authentication and user context detection.</param>
    /// <param name="ids">The ids of the organization.</param>
    /// <param name="searchName">Part of the name of the organization.</param>
    /// <param name="rightTypes">The right types.</param>
    /// <param name="skip">The number of organization to skip. Use in paging.</param>
    /// <param name="take">The number of organization to retrieve. Use in paging.</param>
    /// <returns>The organization.</returns>
    public Organization[] Get(Token token, int[]? ids = default, string? searchName = default, OrganizationRightType[]? rightTypes = default, int? skip = default, int? take = default)
    {
      // A null token throws NullReferenceException when TokenString is read, after the client has
      // already been obtained.
      var client = this.GetClient<Services.Organizations.v_2.OrganizationsClient>();
      // The filter and paging values are passed through unchanged; null means the argument was
      // omitted, and this class adds no defaults, range checks or validation of its own.
      return client.Get(token.TokenString, ids, searchName, rightTypes, skip, take);
    }

    /// <summary>
    /// Gets the organizations.
    /// </summary>
    /// <remarks>
    /// Call is only available for organization readers and admins.
    /// </remarks>
    /// <param name="token">Key used for authentication and user context detection.</param>
    /// <param name="ids">The ids of the organization.</param>
    /// <param name="searchName">Part of the name of the organization.</param>
    /// <param name="rightTypes">The right types.</param>
    /// <param name="skip">The number of organization to skip. Use in paging.</param>
    /// <param name="take">The number of organization to retrieve. Use in paging.</param>
    /// <returns>The organization.</returns>
    public Task<Organization[]> GetAsync(Token token, int[]? ids = default, string? searchName = default, OrganizationRightType[]? rightTypes = default, int? skip = default, int? take = default)
    {
      var client = this.GetClient<Services.Organizations.v_2.OrganizationsClient>();
      // Because this method is not marked async, an exception thrown by GetClient or by the
      // service call before it returns a task reaches the caller directly instead of being stored
      // in the returned Task.
      // The service task is handed back without awaiting, so completion, faults and cancellation
      // come straight from the service client.
      return client.GetAsync(token.TokenString, ids, searchName, rightTypes, skip, take);
    }

    /// <summary>
    /// Creates the specified organization.
    /// </summary>
    /// <remarks>
    /// Call is only available for database admins.
    /// </remarks>
    /// <param name="token">Key used for authentication and user context detection.</param>
    /// <param name="organizationInfo">The organization information.</param>
    /// <returns>The newly created organization.</returns>
    public Organization Create(Token token, [Description("Information about the organization")]OrganizationInfo organizationInfo)
    {
      var client = this.GetClient<Services.Organizations.v_2.OrganizationsClient>();
      // Only the token string reaches the service, so what the caller may do is decided by the
      // service for that token, not by this class.
      return client.Create(token.TokenString, organizationInfo);
    }

    /// <summary>
    /// Creates the specified organization.
    /// </summary>
    /// <remarks>
    /// Call is only available for database admins.
    /// </remarks>
    /// <param name="token">Key used for authentication and user context detection.</param>
    /// <param name="organizationInfo">The organization information.</param>
    /// <returns>The newly created organization.</returns>
    public Task<Organization> CreateAsync(Token token, [Description("Information about the organization")]OrganizationInfo organizationInfo)
    {
      var client = this.GetClient<Services.Organizations.v_2.OrganizationsClient>();
      // The returned task is the service task itself; awaiting it yields the created organization
      // or rethrows the service failure.
      return client.CreateAsync(token.TokenString, organizationInfo);
    }

    /// <summary>
    /// Updates the specified organization.
    /// </summary>
    /// <remarks>
    /// Call is only available for organization admins and database admins.
    /// </remarks>
    /// <param name="token">Key used for authentication and user context detection.</param>
    /// <param name="id">The organization id.</param>
    /// <param name="organizationInfo">The organization information.</param>
    /// <returns>The updated organization.</returns>
    public Organization Update(Token token, int id, [Description("Information about the organization")]OrganizationInfo organizationInfo)
    {
      var client = this.GetClient<Services.Organizations.v_2.OrganizationsClient>();
      // The id names the organization to change; organizationInfo is forwarded as given, with no
      // check that it agrees with that id.
      return client.Update(token.TokenString, id, organizationInfo);
    }

    /// <summary>
    /// Updates the specified organization.
    /// </summary>
    /// <remarks>
    /// Call is only available for organization admins and database admins.
    /// </remarks>
    /// <param name="token">Key used for authentication and user context detection.</param>
    /// <param name="id">The organization id.</param>
    /// <param name="organizationInfo">The organization information.</param>
    /// <returns>The updated organization.</returns>
    public Task<Organization> UpdateAsync(Token token, int id, [Description("Information about the organization")]OrganizationInfo organizationInfo)
    {
      var client = this.GetClient<Services.Organizations.v_2.OrganizationsClient>();
      // As in the other awaitable calls, failures thrown before the service task exists surface at
      // this call rather than in the Task.
      return client.UpdateAsync(token.TokenString, id, organizationInfo);
    }

    /// <summary>
    /// Deletes the specified organization.
    /// </summary>
    /// <remarks>
    /// Call is only available for organization admins and database admins.
    /// </remarks>
    /// <param name="token">Key used for authentication and user context detection.</param>
    /// <param name="id">The organization id.</param>
    public void Delete(Token token, int id)
    {
      var client = this.GetClient<Services.Organizations.v_2.OrganizationsClient>();
      // The call returns no result, so a caller learns of a failed delete only through an
      // exception from the service client.
      client.Delete(token.TokenString, id);
    }

    /// <summary>
    /// Deletes the specified organization.
    /// </summary>
    /// <remarks>
    /// Call is only available for organization admins and database admins.
    /// </remarks>
    /// <param name="token">Key used for authentication and user context detection.</param>
    /// <param name="id">The organization id.</param>
    public Task DeleteAsync(Token token, int id)
    {
      var client = this.GetClient<Services.Organizations.v_2.OrganizationsClient>();
      // The returned Task carries no value; awaiting it is the only way to observe whether the
      // delete succeeded.
      return client.DeleteAsync(token.TokenString, id);
    }

    /// <summary>
    /// Gets the members.
    /// </summary>
    /// <remarks>
    /// Call is only available for organization readers and admins.
    /// </remarks>
    /// <param name="token">Key used for authentication and user context detection.</param>
    /// <param name="id">The organization id.</param>
    /// <param name="searchName">Part of the name of the member.</param>
    /// <param name="skip">The number of members to skip. Use in paging.</param>
    /// <param name="take">The number of members to retrieve. Use in paging.</param>
    /// <returns>The members of the organization.</returns>
    public User[] GetMembers(Token token, int id, string? searchName = default, int? skip = default, int? take = default)
    {
      var client = this.GetClient<Services.Organizations.v_2.OrganizationsClient>();
      // Members are fetched by the id of one organization; searchName, skip and take are forwarded
      // unchanged for the service to apply.
      return client.GetMembers(token.TokenString, id, searchName, skip, take);
    }

    /// <summary>
    /// Gets the members.
    /// </summary>
    /// <remarks>
    /// Call is only available for organization readers and admins.
    /// </remarks>
    /// <param name="token">Key used for authentication and user context detection.</param>
    /// <param name="id">The organization id.</param>
    /// <param name="searchName">Part of the name of the member.</param>
    /// <param name="skip">The number of members to skip. Use in paging.</param>
    /// <param name="take">The number of members to retrieve. Use in paging.</param>
    /// <returns>The members of the organization.</returns>
    public Task<User[]> GetMembersAsync(Token token, int id, string? searchName = default, int? skip = default, int? take = default)
    {
      var client = this.GetClient<Services.Organizations.v_2.OrganizationsClient>();
      // The array of users comes from the service task unchanged; this method does no filtering or
      // paging of its own.
      return client.GetMembersAsync(token.TokenString, id, searchName, skip, take);
    }

    /// <summary>
    /// Adds a member to an organization.
    /// </summary>
    /// <remarks>
    /// Call is only available for organization admins and database admins.
    /// </remarks>
    /// <param name="token">Key used for authentication and user context detection.</param>
    /// <param name="id">The organization id.</param>
    /// <param name="userId">The user id.</param>
    public void AddMember(Token token, int id, string userId)
    {
      var client = this.GetClient<Services.Organizations.v_2.OrganizationsClient>();
      // The user is identified by a string id while the organization uses an int id, matching the
      // parameter types of the service call.
      client.AddMember(token.TokenString, id, userId);
    }

    /// <summary>
    /// Adds a member to an organization.
    /// </summary>
    /// <remarks>
    /// Call is only available for organization admins and database admins.
    /// </remarks>
    /// <param name="token">Key used for authentication and user context detection.</param>
    /// <param name="id">The organization id.</param>
    /// <param name="userId">The user id.</param>
    public Task AddMemberAsync(Token token, int id, string userId)
    {
      var client = this.GetClient<Services.Organizations.v_2.OrganizationsClient>();
      // The task is returned without awaiting, so the membership change has not finished until the
      // caller awaits it.
      return client.AddMemberAsync(token.TokenString, id, userId);
    }

    /// <summary>
    /// Deletes a member from an organization.
    /// </summary>
    /// <remarks>
    /// Call is only available for organization admins and database admins.
    /// </remarks>
    /// <param name="token">Key used for authentication and user context detection.</param>
    /// <param name="id">The organization id.</param>
    /// <param name="userId">The user id.</param>
    public void DeleteMember(Token token, int id, string userId)
    {
      var client = this.GetClient<Services.Organizations.v_2.OrganizationsClient>();
      // Nothing is returned, so whether the member was present is known here only from how the
      // service client reports it.
      client.DeleteMember(token.TokenString, id, userId);
    }

    /// <summary>
    /// Deletes a member from an organization.
    /// </summary>
    /// <remarks>
    /// Call is only available for organization admins and database admins.
    /// </remarks>
    /// <param name="token">Key used for authentication and user context detection.</param>
    /// <param name="id">The organization id.</param>
    /// <param name="userId">The user id.</param>
    public Task DeleteMemberAsync(Token token, int id, string userId)
    {
      var client = this.GetClient<Services.Organizations.v_2.OrganizationsClient>();
      // The returned task is the service task, so cancellation and faults come from the service
      // client unchanged.
      return client.DeleteMemberAsync(token.TokenString, id, userId);
    }
  }
}
