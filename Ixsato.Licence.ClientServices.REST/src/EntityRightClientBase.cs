/*
 * Generic base for REST clients that read and change the access rights that users and groups hold
 * on records, with rights keyed by TRightEnum contexts and valued as RightAccess. Each method
 * builds a route from Name, the record id and the user or group id, and creates a token-carrying
 * request with CreateRequest or CreateRequestWithBody. It then sends the request through Client or
 * the inherited Execute helpers and unwraps a named entry from the response envelope. Every
 * synchronous method has an async twin with the same route and payload that chains the unwrapping
 * onto ExecuteAsync with ContinueWith.
 */
namespace Ixsato.Licence.ClientServices.REST
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Ixsato.Licence.ClientServices.REST.Common;
    using Ixsato.Licence.Database.Enums;
    using Ixsato.Licence.Database.Models;
    using Ixsato.Licence.Services.Models;

    /// <summary>
    /// Basis-Klasse für Rechte-Clients.
    /// </summary>
    public abstract class EntityRightClientBase<TRightEnum> : ClientBase
    {
        /// <summary>
        /// Adds no state of its own; options, route base and the optional HTTP client are all
        /// handed to ClientBase.
        /// </summary>
        protected EntityRightClientBase(RestApiServiceOptions options, string routeBase, IHttpClient httpClient = null)
            : base(options, routeBase, httpClient)
        {
        }

        #region 1.h. *** UserRights: liefern aller Benutzerrechte für Benutzer ***

        /// <summary>
        /// Gibt alle sichtbaren Berechtigungen des Benutzers zurück
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDictionary<int, IDictionary<TRightEnum, RightAccess>> GetAllUserRights(Token token, string userId)
        {
            // The whole GET route is lowercased, including userId, so a user id "AbC" is requested
            // as .../user-rights/abc; the PUT routes further down are not lowercased.
            var uri = $"api/{Name}/user-rights/{userId}".ToLower();
            var request = this.CreateRequest(Method.GET, uri, token);
            var response = Client.Execute<RightsResponse<TRightEnum>>(request);
            // Reads the "rights-of-user" entry as a map from an int key to lists of context/right
            // pairs.
            var result = response.Data.ReadResult<IDictionary<int, IEnumerable<ValueRights<TRightEnum>>>>("rights-of-user");
            // Flattens each list into a dictionary keyed by Context; for example {7: [(ctxA, a),
            // (ctxB, b)]} becomes {7: {ctxA: a, ctxB: b}}. A null entry yields null through ?.,
            // and a context repeated within one list makes ToDictionary throw ArgumentException.
            return result?.ToDictionary(p => p.Key, p => (IDictionary<TRightEnum, RightAccess>)p.Value.ToDictionary(q => q.Context, q => q.Right));
        }

        /// <summary>
        /// Gibt alle sichtbaren Berechtigungen des Benutzers asynchron zurück
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IDictionary<int, IDictionary<TRightEnum, RightAccess>>> GetAllUserRightsAsync(Token token, string userId)
        {
            var uri = $"api/{Name}/user-rights/{userId}".ToLower();
            var request = this.CreateRequest(Method.GET, uri, token);
            var response = Client.ExecuteAsync<RightsResponse<TRightEnum>>(request);
            // ContinueWith runs even when the request task faults; reading v.Result then rethrows,
            // so the returned task faults with an AggregateException wrapping the original error.
            // The conversion matches the synchronous version, including a null result when the
            // entry is missing.
            return response.ContinueWith(v => (IDictionary<int, IDictionary<TRightEnum, RightAccess>>)v.Result.Data.ReadResult<IDictionary<int, IEnumerable<ValueRights<TRightEnum>>>>("rights-of-user")
                ?.ToDictionary(p => p.Key, p => (IDictionary<TRightEnum, RightAccess>)p.Value.ToDictionary(q => q.Context, q => q.Right)));
        }

        #endregion

        #region 2.h. *** EntityRights: Anlegen der Benutzerrechte auf Datensätze ***

        /// <summary>
        /// Gibt alle Benutzer mit Rechten zurück
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public User[] GetUsersWithRights(Token token, int id)
        {
            // The route addresses the record by id and asks for the users that hold rights on it.
            string uri = $"api/{Name}/{id}/users/rights".ToLower();
            var request = this.CreateRequest(Method.GET, uri, token);
            var response = Client.Execute<EntityListResponse<User>>(request);
            // Unwraps the "entities" entry of the list envelope as the User array.
            return response.Data.ReadResult("entities");
        }

        /// <summary>
        /// Gibt alle Benutzer mit Rechten asynchron zurück
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<User[]> GetUsersWithRightsAsync(Token token, int id)
        {
            string uri = $"api/{Name}/{id}/users/rights".ToLower();
            var request = this.CreateRequest(Method.GET, uri, token);
            var response = Client.ExecuteAsync<EntityListResponse<User>>(request);
            // Same unwrapping as the synchronous version, run once the request task completes.
            return response.ContinueWith(v => v.Result.Data.ReadResult("entities"));
        }

        /// <summary>
        /// Gibt die Rechte des Benutzers zurück
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDictionary<TRightEnum, RightAccess> GetUserRights(Token token, int id, string userId)
        {
            var uri = $"api/{Name}/{id}/user-rights/{userId}".ToLower();
            var request = this.CreateRequest(Method.GET, uri, token);
            var response = Client.Execute<RightsResponse<TRightEnum>>(request);
            // ReadContextRight turns the "rights-of-user" entry into a single context-to-right
            // dictionary for this one record, instead of the per-key map that GetAllUserRights
            // builds inline.
            return response.Data.ReadContextRight("rights-of-user");
        }

        /// <summary>
        /// Gibt die Rechte des Benutzers asynchron zurück
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IDictionary<TRightEnum, RightAccess>> GetUserRightsAsync(Token token, int id, string userId)
        {
            var uri = $"api/{Name}/{id}/user-rights/{userId}".ToLower();
            var request = this.CreateRequest(Method.GET, uri, token);
            var response = Client.ExecuteAsync<RightsResponse<TRightEnum>>(request);
            // Same unwrapping as GetUserRights, applied in the continuation.
            return response.ContinueWith(v => v.Result.Data.ReadContextRight("rights-of-user"));
        }

        /// <summary>
        /// Ändert die Rechte eines Benutzers auf einen Datensatz
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetUserRights(Token token, int id, string userId, IDictionary<TRightEnum, RightAccess> rights, bool? overwrite = null)
        {
            string uri = $"api/{Name}/{id}/user-rights/{userId}";
            // Converts the dictionary into the array of Context/Right pairs that the GET responses
            // also use; an empty dictionary sends an empty array, and a null one makes Select
            // throw ArgumentNullException before any request is built.
            var rightPairs = rights.Select(p => new ValueRights<TRightEnum>() { Context = p.Key, Right = p.Value }).ToArray();
            // The body carries the pairs under "rights" and the overwrite argument under "add";
            // when overwrite is left null, a null value is passed on for "add".
            var request = this.CreateRequestWithBody(Method.PUT, uri, token, new { rights = rightPairs, add = overwrite });
            // The response body is not read; only the inherited Execute handling applies.
            Execute(request);
        }

        /// <summary>
        /// Ändert die Rechte eines Benutzers auf einen Datensatz asynchron
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SetUserRightsAsync(Token token, int id, string userId, IDictionary<TRightEnum, RightAccess> rights, bool? overwrite = null)
        {
            string uri = $"api/{Name}/{id}/user-rights/{userId}";
            var rightPairs = rights.Select(p => new ValueRights<TRightEnum>() { Context = p.Key, Right = p.Value }).ToArray();
            var request = this.CreateRequestWithBody(Method.PUT, uri, token, new { rights = rightPairs, add = overwrite });
            // Returns the ExecuteAsync task as is, so callers observe completion or failure of the
            // PUT directly.
            return ExecuteAsync(request);
        }

        /// <summary>
        /// Gibt alle Gruppen mit den Rechten zurück
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Group[] GetGroupsWithRights(Token token, int id)
        {
            // Group counterpart of GetUsersWithRights, reading the same "entities" envelope typed
            // to Group.
            var uri = $"api/{Name}/{id}/groups/rights".ToLower();
            var request = this.CreateRequest(Method.GET, uri, token);
            var response = Client.Execute<EntityListResponse<Group>>(request);
            return response.Data.ReadResult("entities");
        }

        /// <summary>
        /// Gibt alle Gruppen mit den Rechten asynchron zurück
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<Group[]> GetGroupsWithRightsAsync(Token token, int id)
        {
            var uri = $"api/{Name}/{id}/groups/rights".ToLower();
            var request = this.CreateRequest(Method.GET, uri, token);
            var response = Client.ExecuteAsync<EntityListResponse<Group>>(request);
            // Same continuation pattern as GetUsersWithRightsAsync.
            return response.ContinueWith(v => v.Result.Data.ReadResult("entities"));
        }

        /// <summary>
        /// Gibt Gruppenrechte zurück
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDictionary<TRightEnum, RightAccess> GetGroupRights(Token token, int id, int groupId)
        {
            // Group ids are ints here, so the lowercasing affects only Name and the fixed route
            // segments.
            var uri = $"api/{Name}/{id}/group-rights/{groupId}".ToLower();
            var request = this.CreateRequest(Method.GET, uri, token);
            var response = Client.Execute<RightsResponse<TRightEnum>>(request);
            // The entry name differs from the user variant: groups are read from
            // "rights-of-group".
            return response.Data.ReadContextRight("rights-of-group");
        }

        /// <summary>
        /// Gibt Gruppenrechte asynchron zurück
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IDictionary<TRightEnum, RightAccess>> GetGroupRightsAsync(Token token, int id, int groupId)
        {
            var uri = $"api/{Name}/{id}/group-rights/{groupId}".ToLower();
            var request = this.CreateRequest(Method.GET, uri, token);
            var response = Client.ExecuteAsync<RightsResponse<TRightEnum>>(request);
            // Reads "rights-of-group" in the continuation, as the synchronous version does.
            return response.ContinueWith(v => v.Result.Data.ReadContextRight("rights-of-group"));
        }

        /// <summary>
        /// Ändert Gruppenrechte
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetGroupRights(Token token, int id, int groupId, IDictionary<TRightEnum, RightAccess> rights, bool? overwrite = null)
        {
            // Mirrors SetUserRights with a group route; this PUT route is also sent without
            // lowercasing.
            var uri = $"api/{Name}/{id}/group-rights/{groupId}";
            var rightPairs = rights.Select(p => new ValueRights<TRightEnum>() { Context = p.Key, Right = p.Value }).ToArray();
            // Sends the same body shape as the user variant, with overwrite again sent as "add".
            var request = this.CreateRequestWithBody(Method.PUT, uri, token, new { rights = rightPairs, add = overwrite });
            Execute(request);
        }

        /// <summary>
        /// Ändert Gruppenrechte asynchron
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SetGroupRightsAsync(Token token, int id, int groupId, IDictionary<TRightEnum, RightAccess> rights, bool? overwrite = null)
        {
            var uri = $"api/{Name}/{id}/group-rights/{groupId}";
            var rightPairs = rights.Select(p => new ValueRights<TRightEnum>() { Context = p.Key, Right = p.Value }).ToArray();
            var request = this.CreateRequestWithBody(Method.PUT, uri, token, new { rights = rightPairs, add = overwrite });
            // Hands back the ExecuteAsync task unchanged, as SetUserRightsAsync does.
            return ExecuteAsync(request);
        }

        #endregion
    }
}
