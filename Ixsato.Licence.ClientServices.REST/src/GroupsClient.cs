using Ixsato.Licence.ClientServices.REST.Common;
using Ixsato.Licence.Database.Models;
using Ixsato.Licence.Services.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixsato.Licence.ClientServices.REST
{
    [ApiVersion("2.0")]
    public class GroupsClient : ClientBase
    {
        /// <summary>
        /// A client of the group calls under api/2.0 on the host the options name.
        /// </summary>
        public GroupsClient(RestApiServiceOptions options, IHttpClient httpClient = null)
            : base(options, null, httpClient)
        {
        }

        #region Group Administration

        /// <summary>
        /// Returns list of Groups of the Organization with ids.
        /// In lack of List of ids the whole list of Groups of the Organization is returned. 
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="ids"></param>
        /// <param name="organizationIds"></param>
        /// <param name="searchName"></param>
        /// <param name="includeChildren"></param>
        /// <param name="includeOrganization"></param>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <returns></returns>
        public Group[] Get(Token token, int[] ids = null, int[] organizationIds = null, string searchName = null, bool? includeChildren = null, bool? includeOrganization = null, int? skip = null, int? take = null)
        {
            // Every group endpoint shares the "Groups" base path under the client's service URL; a
            // change here has to be mirrored in every method of this class.
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            // Every filter is optional, and null values are handed to ToQueryString alongside the
            // token; with no ids given, the whole list of groups is requested.
            return CallServiceAndMapResult<Group[]>(url, ToQueryString(token, new Dictionary<string, object>() { { "ids", ids }, { "organizationIds", organizationIds }, { "searchName", searchName }, { "includeChildren", includeChildren }, { "includeOrganization", includeOrganization }, { "skip", skip }, { "take", take } }));
        }

        /// <summary>
        /// Returns list of Groups of the Organization with ids.
        /// In lack of List of ids the whole list of Groups of the Organization is returned. 
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="ids"></param>
        /// <param name="organizationIds"></param>
        /// <param name="searchName"></param>
        /// <param name="includeChildren"></param>
        /// <param name="includeOrganization"></param>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <returns></returns>
        public async Task<Group[]> GetAsync(Token token, int[] ids = null, int[] organizationIds = null, string searchName = null, bool? includeChildren = null, bool? includeOrganization = null, int? skip = null, int? take = null)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            // The blocking call runs on a thread-pool thread, so this only frees the caller; the
            // request itself stays synchronous and cannot be cancelled.
            return await Task.Run(() => CallServiceAndMapResult<Group[]>(url, ToQueryString(token, new Dictionary<string, object>() { { "ids", ids }, { "organizationIds", organizationIds }, { "searchName", searchName }, { "includeChildren", includeChildren }, { "includeOrganization", includeOrganization }, { "skip", skip }, { "take", take } })));
        }

        /// <summary>
        /// Creates a new Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="groupInfo"></param>
        /// <returns></returns>
        public Group Create(Token token, GroupInfo groupInfo)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            // The group data goes as the POST body while the token stays in the query string, so
            // the body carries only the GroupInfo.
            return CallServiceAndMapResult<Group>(url, ToQueryString(token), "POST", groupInfo);
        }

        /// <summary>
        /// Creates a new Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="groupInfo"></param>
        /// <returns></returns>
        public async Task<Group> CreateAsync(Token token, GroupInfo groupInfo)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            return await Task.Run(() => CallServiceAndMapResult<Group>(url, ToQueryString(token), "POST", groupInfo));
        }

        /// <summary>
        /// Updates the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <param name="groupInfo"></param>
        public void Update(Token token, int id, GroupInfo groupInfo)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            // An id of zero is treated as "not given" and leaves the id segment out, so the PUT
            // goes to "Groups" itself rather than to "Groups/0".
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            // Nothing comes back from an update; failures surface only through whatever
            // CallService does with the response.
            CallService(url, ToQueryString(token), "PUT", groupInfo);
        }

        /// <summary>
        /// Updates the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <param name="groupInfo"></param>
        public async Task UpdateAsync(Token token, int id, GroupInfo groupInfo)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            await Task.Run(() => CallService(url, ToQueryString(token), "PUT", groupInfo));
        }

        /// <summary>
        /// Delete the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        public void Delete(Token token, int id)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            // As in Update, an id of zero drops the segment, so the DELETE is sent to the
            // collection path instead of to a single group.
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            CallService(url, ToQueryString(token), "DELETE");
        }

        /// <summary>
        /// Delete the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        public async Task DeleteAsync(Token token, int id)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            await Task.Run(() => CallService(url, ToQueryString(token), "DELETE"));
        }

        #endregion Group Administration

        #region Group Members

        /// <summary>
        /// Returns all Users that are directly assigned to the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <param name="searchName"></param>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <returns></returns>
        public User[] GetMembers(Token token, int id, string searchName = null, int? skip = null, int? take = null)
        {
            // Segment order is fixed as Groups/{id}/Members; for id 42 the path ends in
            // "Groups/42/Members".
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            // The "Members" segment is always appended, even when the id segment was skipped for a
            // zero id.
            url = UrlHelper.Combine(url, "Members");
            // Only name search and paging go with this request; skip and take are passed through
            // as given, with no range check on this side.
            return CallServiceAndMapResult<User[]>(url, ToQueryString(token, new Dictionary<string, object>() { { "searchName", searchName }, { "skip", skip }, { "take", take } }));
        }

        /// <summary>
        /// Returns all Users that are directly assigned to the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <param name="searchName"></param>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <returns></returns>
        public async Task<User[]> GetMembersAsync(Token token, int id, string searchName = null, int? skip = null, int? take = null)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            url = UrlHelper.Combine(url, "Members");
            return await Task.Run(() => CallServiceAndMapResult<User[]>(url, ToQueryString(token, new Dictionary<string, object>() { { "searchName", searchName }, { "skip", skip }, { "take", take } })));
        }

        /// <summary>
        /// Assigns the User to the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <param name="userId"></param>
        public void AddMember(Token token, int id, string userId)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            url = UrlHelper.Combine(url, "Members");
            // A null userId skips the last segment, so the POST goes to "Groups/{id}/Members"; an
            // empty string is still appended as given.
            if (userId != default(string)) url = UrlHelper.Combine(url, userId);
            // The user to assign travels only in the path, so this POST has no body.
            CallService(url, ToQueryString(token), "POST");
        }

        /// <summary>
        /// Assigns the User to the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <param name="userId"></param>
        public async Task AddMemberAsync(Token token, int id, string userId)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            url = UrlHelper.Combine(url, "Members");
            if (userId != default(string)) url = UrlHelper.Combine(url, userId);
            await Task.Run(() => CallService(url, ToQueryString(token), "POST"));
        }

        /// <summary>
        /// Removes the assignment between the User and the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <param name="userId"></param>
        public void DeleteMember(Token token, int id, string userId)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            url = UrlHelper.Combine(url, "Members");
            // Built the same way as AddMember, but sent as DELETE; for id 42 and user "u1" the
            // path ends in "Groups/42/Members/u1".
            if (userId != default(string)) url = UrlHelper.Combine(url, userId);
            CallService(url, ToQueryString(token), "DELETE");
        }

        /// <summary>
        /// Removes the assignment between the User and the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <param name="userId"></param>
        public async Task DeleteMemberAsync(Token token, int id, string userId)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            url = UrlHelper.Combine(url, "Members");
            if (userId != default(string)) url = UrlHelper.Combine(url, userId);
            await Task.Run(() => CallService(url, ToQueryString(token), "DELETE"));
        }

        #endregion Group Members

        #region Subgroup Members

        /// <summary>
        /// Returns all Groups that are directly assigned to the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <param name="searchName"></param>
        /// <param name="includeChildren"></param>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <returns></returns>
        public Group[] GetGroups(Token token, int id, string searchName = null, bool? includeChildren = null, int? skip = null, int? take = null)
        {
            // Subgroups are reached through a second "Groups" segment after the parent id, giving
            // "Groups/{id}/Groups".
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            url = UrlHelper.Combine(url, "Groups");
            // The subgroups are read as Group records, as Get reads the groups.
            return CallServiceAndMapResult<Group[]>(url, ToQueryString(token, new Dictionary<string, object>() { { "searchName", searchName }, { "includeChildren", includeChildren }, { "skip", skip }, { "take", take } }));
        }

        /// <summary>
        /// Returns all Groups that are directly assigned to the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <param name="searchName"></param>
        /// <param name="includeChildren"></param>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <returns></returns>
        public async Task<Group[]> GetGroupsAsync(Token token, int id, string searchName = null, bool? includeChildren = null, int? skip = null, int? take = null)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            url = UrlHelper.Combine(url, "Groups");
            return await Task.Run(() => CallServiceAndMapResult<Group[]>(url, ToQueryString(token, new Dictionary<string, object>() { { "searchName", searchName }, { "includeChildren", includeChildren }, { "skip", skip }, { "take", take } })));
        }

        /// <summary>
        /// Assigns the Group to the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <param name="groupId"></param>
        public void AddGroup(Token token, int id, int groupId)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            url = UrlHelper.Combine(url, "Groups");
            // A subgroup id of zero is left out, so the POST goes to the subgroup collection of
            // the parent; for parent 7 and subgroup 9 the path ends in "Groups/7/Groups/9".
            if (groupId != default(int)) url = UrlHelper.Combine(url, groupId);
            // The subgroup is named only in the path, so no body is sent.
            CallService(url, ToQueryString(token), "POST");
        }

        /// <summary>
        /// Assigns the Group to the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <param name="groupId"></param>
        public async Task AddGroupAsync(Token token, int id, int groupId)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            url = UrlHelper.Combine(url, "Groups");
            if (groupId != default(int)) url = UrlHelper.Combine(url, groupId);
            await Task.Run(() => CallService(url, ToQueryString(token), "POST"));
        }

        /// <summary>
        /// Removes the assignment between the Subgroup and the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <param name="groupId"></param>
        public void DeleteGroup(Token token, int id, int groupId)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            url = UrlHelper.Combine(url, "Groups");
            // Uses the same zero-means-absent rule for both ids as AddGroup, with DELETE in place
            // of POST.
            if (groupId != default(int)) url = UrlHelper.Combine(url, groupId);
            CallService(url, ToQueryString(token), "DELETE");
        }

        /// <summary>
        /// Removes the assignment between the subgroup and the Group.
        /// The Session-Key gets renewed if valid.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <param name="groupId"></param>
        public async Task DeleteGroupAsync(Token token, int id, int groupId)
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Groups");
            if (id != default(int)) url = UrlHelper.Combine(url, id);
            url = UrlHelper.Combine(url, "Groups");
            if (groupId != default(int)) url = UrlHelper.Combine(url, groupId);
            await Task.Run(() => CallService(url, ToQueryString(token), "DELETE"));
        }

        #endregion Subgroup Members
    }
}
