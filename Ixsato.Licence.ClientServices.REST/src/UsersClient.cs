/*
 * Exposes the user-related routes of a licence service as pairs of methods. Each async method
 * builds a relative route and query string, then hands it, with the token and any body, to the
 * base class's InternalGetAsync, InternalPostAsync, InternalPutAsync or InternalDeleteAsync
 * helpers. Each synchronous twin blocks on its async method. The calls cover users, client links,
 * roles, hardware records and API keys. API-key routes pass through _applyTargetUserRoute, which
 * chooses between a given user id and the literal "my" segment. The class holds no fields of its
 * own; the constructor only forwards the options, the "api" prefix and an optional HTTP client to
 * the base.
 */
using System.Threading.Tasks;
using Ixsato.Licence.ClientServices.REST.Common;
using Ixsato.Licence.Database.Enums;
using Ixsato.Licence.Database.Models;
using Ixsato.Licence.Services.Models;

namespace Ixsato.Licence.ClientServices.REST
{
	/// <summary>
	/// Request sending and deserialisation come from RightClientBase closed over RightType; every
	/// route string in this class is relative and given to those base helpers.
	/// </summary>
	[ApiVersion("2.0")]
	public class UsersClient : RightClientBase<RightType>
	{
        /// <summary>
        /// A client of the user calls: their routes name their version (api/v2/users), the rights
        /// routes none (api/rights/users).
        /// </summary>
        public UsersClient(RestApiServiceOptions options, IHttpClient httpClient = null)
            : base(options, "api", httpClient)
        {
        }

        public User GetUser(Token token, string userId)
        {
            // Blocks until GetUserAsync completes; GetAwaiter().GetResult() rethrows the task's
            // own exception rather than an AggregateException. Every synchronous method below
            // follows this pattern.
            return GetUserAsync(token,userId).GetAwaiter().GetResult();
        }
		public async Task<User> GetUserAsync(Token token,string userId)
		{
			// The id is appended to the path without escaping, so it must already be a valid path
			// segment; the same holds for every id and key name concatenated into paths below.
			return await InternalGetAsync<User>(token,"v2/users/"+userId);
		}

        public User[] GetUsers(Token token, string[] ids = null, bool? includeClients = null, bool? includeManager = null, int? skip = null, int? take = null, string filter = null)
        {
            // This overload passes null for includeOrder and includeLicense, so those two
            // parameters are never sent from here; callers must use GetUsersAsync to set them.
            return GetUsersAsync(token, ids, includeClients, includeManager,null, null, skip, take,filter).GetAwaiter().GetResult();
        }

        public async Task<User[]>  GetUsersAsync(Token token, string[] ids = null, bool? includeClients = null, bool? includeManager = null, bool? includeOrder=null, bool? includeLicense=null, int? skip = null, int? take = null, string filter=null)
        {
            // The query always starts with "ids=", so a null or empty ids array still sends a bare
            // "ids=" parameter. Two ids "a" and "b" give "v2/users?ids=a&ids=b". The nullable
            // flags are appended only when set; a true value renders as "True" through
            // bool.ToString. The ids and the filter are URL-escaped.
            return await InternalGetAsync<User[]>(token, "v2/users?ids="+string.Join("&ids=",(ids??new string[0]).Select(Uri.EscapeDataString))
                +((includeClients!=null)?("&includeClients="+includeClients):"")
                +((includeManager != null) ? ("&includeManager=" + includeManager) : "")
                + ((filter != null) ? ("&filter=" + Uri.EscapeDataString(filter)) : "")
                + ((includeOrder != null) ? ("&includeOrder=" + includeOrder) : "")
                + ((includeLicense != null) ? ("&includeLicense=" + includeLicense) : "")
                + ((skip != null) ? ("&skip=" + skip) : "") 
                + ((take != null) ? ("&take=" + take) : ""));
        }

        [System.Obsolete("Use GetUsers instead")]
        public User[] GetUsersFromIds(Token token, string[] ids)
        {
            return GetUsersFromIdsAsync(token, ids).GetAwaiter().GetResult();
        }

        [System.Obsolete("Use GetUsersAsync instead")]
        public async Task<User[]> GetUsersFromIdsAsync(Token token, string[] ids)
        {
            // Only ids are forwarded, so every flag, paging value and filter stays null and the
            // query holds just the ids parameters, for example "v2/users?ids=a".
            return await GetUsersAsync(token, ids);
        }

        public User[] GetManagers(Token token)
        {
            return GetManagersAsync(token).GetAwaiter().GetResult();
        }

        public async Task<User[]> GetManagersAsync(Token token)
        {
            // The managers and clients lists come from fixed routes whose only input is the token.
            return await InternalGetAsync<User[]>(token, "v2/users/managers");
        }
        public User[] GetClients(Token token)
        {
            return GetClientsAsync(token).GetAwaiter().GetResult();
        }

        public async Task<User[]> GetClientsAsync(Token token)
        {
            return await InternalGetAsync<User[]>(token, "v2/users/clients");
        }
        public string GetUserIdFromMail(Token token, string email)
        {
            return GetUserIdFromMailAsync(token, email).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the id as a plain string deserialised from the response.
        /// </summary>
        public async Task<string> GetUserIdFromMailAsync(Token token, string email)
        {
            // The email is URL-escaped, so characters such as '+' or '&' stay in it.
            return await InternalGetAsync<string>(token, "v2/users/userIdFromMail?email=" + Uri.EscapeDataString(email));
        }
        public UserInfo[] GetUserInfoFromEmails(Token token, string[] emails)
        {
            return GetUserInfoFromEmailsAsync(token, emails).GetAwaiter().GetResult();
        }
        public async Task<UserInfo[]> GetUserInfoFromEmailsAsync(Token token, string[] emails)
        {
            // Each email becomes its own "emails" parameter, so ["x@a", "y@b"] yields
            // "emails=x%40a&emails=y%40b". Emails are URL-escaped; the array must not be null, because
            // Select is called on it directly.
            return await InternalGetAsync<UserInfo[]>(token, "v2/users?emails=" + string.Join("&emails=", emails.Select(Uri.EscapeDataString)));
        }

		public void CreateUser(string email)
		{
			CreateUserAsync(email).GetAwaiter().GetResult();
        }
		public async Task CreateUserAsync(string email)
		{
			// Passes null as the token and null as the body; the escaped email travels in the
			// query string after "v2/users/". The object type argument only satisfies the generic
			// helper, and its result is discarded.
			await InternalPostAsync<object>(null, "v2/users/?email=" + Uri.EscapeDataString(email), null);
        }

        public UserInfo[] CreateUsers(CreateUserInfo[] userInfos)
        {
            return CreateUsersAsync(userInfos).GetAwaiter().GetResult();
        }

        public async Task<UserInfo[]> CreateUsersAsync(CreateUserInfo[] userInfos)
        {
            // Also sends a null token; the whole CreateUserInfo array is posted as one body, and
            // the response is read back as UserInfo entries.
            return await InternalPostAsync<UserInfo[]>(null, "v2/users", userInfos);
        }

        public void UpdateUser(Token token, string userId, UserUpdateInfo update)
        {
            UpdateUserAsync(token, userId, update).GetAwaiter().GetResult();
        }

		public async Task UpdateUserAsync(Token token, string userId, UserUpdateInfo update)
		{
            // The update object is the PUT body; the target user is chosen only by the id in the
            // path.
            await InternalPutAsync(token,"v2/users/"+userId, update);
        }

		public void AddUserLink(Token token, string[] clientUserIds)
		{
			AddUserLinkAsync(token, clientUserIds).GetAwaiter().GetResult();
		}

		public async Task AddUserLinkAsync(Token token,string[] clientUserIds)
		{
			// The array of client user ids is the POST body, and the route carries no id. Removal
			// below instead deletes one link per call through "v2/users/{id}/links".
			await InternalPostAsync(token,"v2/users/links",clientUserIds);
		}

		public void RemoveUserLink(Token token,string id)
		{
			RemoveUserLinkAsync(token,id).GetAwaiter().GetResult();
		}

		public async Task RemoveUserLinkAsync(Token token,string id)
		{
			await InternalDeleteAsync(token,"v2/users/"+id+"/links");
		}

		public void AddUserRole(Token token, string userId, RoleType[] roleTypes)
		{
			AddUserRoleAsync(token,userId,roleTypes).GetAwaiter().GetResult();
		}

		public async Task AddUserRoleAsync(Token token,string userId, RoleType[] roleTypes)
		{
			// Adding and removing roles are both PUT requests with the role array as the body.
			await InternalPutAsync(token, "v2/users/" + userId+"/role", roleTypes);
		}

		public void RemoveUserRole(Token token,string userId, RoleType[] roleTypes)
		{
			RemoveUserRoleAsync(token, userId, roleTypes).GetAwaiter().GetResult();
		}

		public async Task RemoveUserRoleAsync(Token token,string userId, RoleType[] roleTypes)
		{
			// Only the "/role/delete" suffix separates removal from addition, so changing this
			// route turns the call into an addition.
			await InternalPutAsync(token, "v2/users/" + userId + "/role/delete", roleTypes);
		}

		public void AddHardware(Token token,Hardware hardware)
		{
			AddHardwareAsync(token,hardware).GetAwaiter().GetResult();
		}

		public async Task AddHardwareAsync(Token token, Hardware hardware)
		{
			// Adding posts to the same route that UpdateHardwareAsync sends its PUT to. Because
			// the route names no hardware id, the Hardware object's own contents are what identify
			// it.
			await InternalPostAsync(token, "v2/users/hardware", hardware);
		}

		public Hardware GetHardware(Token token, string id)
		{
			return GetHardwareAsync(token,id).GetAwaiter().GetResult();
		}

		public async Task<Hardware> GetHardwareAsync(Token token,string id)
		{
			return await InternalGetAsync<Hardware>(token,"v2/users/hardware/"+id);
		}

		public Hardware[] GetHardwares(Token token)
		{
			return GetHardwaresAsync(token).GetAwaiter().GetResult();
		}

		public async Task<Hardware[]> GetHardwaresAsync(Token token)
		{
			return await InternalGetAsync<Hardware[]>(token,"v2/users/hardware");
		}

		public void UpdateHardware(Token token, Hardware hardware)
		{
			UpdateHardwareAsync(token,hardware).GetAwaiter().GetResult();
		}

		public async Task UpdateHardwareAsync(Token token, Hardware hardware)
		{
			await InternalPutAsync(token, "v2/users/hardware", hardware);
		}

		public void RemoveHardware(Token token,string id)
		{
			RemoveHardwareAsync(token,id).GetAwaiter().GetResult();
		}

		public async Task RemoveHardwareAsync(Token token, string id)
		{
			// Unlike RemoveUserLinkAsync, this delete goes through the generic helper with
			// Hardware as the type argument.
			await InternalDeleteAsync<Hardware>(token, "v2/users/hardware/" + id);
		}

		public ApiKey GenerateApiKey(Token token, string apiKeyName, ApiKeyInfo info, string targetUserId=null)
		{
			return GenerateApiKeyAsync(token,apiKeyName,info, targetUserId).GetAwaiter().GetResult();
		}

		public async Task<ApiKey> GenerateApiKeyAsync(Token token, string apiKeyName, ApiKeyInfo info, string targetUserId=null)
		{
			// The key name is the last path segment, and info is the POST body. With targetUserId
			// null and name "ci", the route is "v2/users/my/apiKeys/ci"; with "u42" it becomes
			// "v2/users/u42/apiKeys/ci".
			return await InternalPostAsync<ApiKey>(token, "v2/users/"+ _applyTargetUserRoute(token, targetUserId) + "/apiKeys/"+apiKeyName, info);
		}

		public ApiKey[] GetApiKeys(Token token, string targetUserId=null)
		{
			return GetApiKeysAsync(token, targetUserId).GetAwaiter().GetResult();
		}

		public async Task<ApiKey[]> GetApiKeysAsync(Token token, string targetUserId=null)
		{
			return await InternalGetAsync<ApiKey[]>(token, "v2/users/" + _applyTargetUserRoute(token, targetUserId) + "/apiKeys");
		}

		public ApiKey GetApiKey(Token token, string apiKeyName, string targetUserId=null)
		{
			return GetApiKeyAsync(token,apiKeyName, targetUserId).GetAwaiter().GetResult();
		}
		public async Task<ApiKey> GetApiKeyAsync(Token token, string apiKeyName, string targetUserId=null)
		{
			return await InternalGetAsync<ApiKey>(token, "v2/users/" + _applyTargetUserRoute(token, targetUserId) + "/apiKeys/" + apiKeyName);
		}

		public void RevokeApiKey(Token token,string apiKeyName, string targetUserId=null)
		{
			RevokeApiKeyAsync(token,apiKeyName, targetUserId).GetAwaiter().GetResult();
		}

		public async Task RevokeApiKeyAsync(Token token,string apiKeyName, string targetUserId=null)
		{
			// The "revoke/" segment comes before the name, so the DELETE targets
			// "v2/users/my/apiKeys/revoke/ci" rather than the key's own route used by
			// GetApiKeyAsync and UpdateApiKeyAsync.
			await InternalDeleteAsync<ApiKey>(token, "v2/users/"+ _applyTargetUserRoute(token, targetUserId) + "/apiKeys/revoke/" + apiKeyName);
		}

        public void UpdateApiKey(Token token, string apiKeyName, ApiKeyInfo info, string targetUserId = null)
        {
            UpdateApiKeyAsync(token, apiKeyName, info, targetUserId).GetAwaiter().GetResult();
        }
        public async Task UpdateApiKeyAsync(Token token, string apiKeyName, ApiKeyInfo info, string targetUserId = null)
        {
            await InternalPutAsync(token, "v2/users/" + _applyTargetUserRoute(token, targetUserId) + "/apiKeys/" + apiKeyName, info);
        }

		public byte[] DownloadApiKey(Token token,string apiKeyName, string targetUserId=null)
		{
			return DownloadApiKeyAsync(token,apiKeyName, targetUserId).GetAwaiter().GetResult();
		}
		public async Task<byte[]> DownloadApiKeyAsync(Token token,string apiKeyName, string targetUserId=null)
		{
			// The "/download" suffix selects the key's downloadable form, and the base helper
			// deserialises the response as a byte array.
			return await InternalGetAsync<byte[]>(token, "v2/users/"+ _applyTargetUserRoute(token, targetUserId) + "/apiKeys/" + apiKeyName + "/download");
		}

        private string _applyTargetUserRoute(Token token,string targetUserId)
        {
            // Yields the user segment of every API-key route. Null gives "my", "my" gives "my",
            // and "u42" gives "u42". An empty string is neither null nor "my", so it passes
            // through and produces an empty segment, as in "v2/users//apiKeys".
            return _shouldUseTargetUser(token,targetUserId) ? targetUserId : "my";
        }

        private bool _shouldUseTargetUser(Token token, string targetUserId)
        {
            // True only for a non-null id other than the exact string "my". The string != operator
            // compares ordinally and case-sensitively, so "My" is treated as a user id.
            return (targetUserId != null && targetUserId != "my");
        }

    }
}
