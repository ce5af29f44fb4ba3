namespace Ixsato.Licence.ClientServices.REST
{
    using System.Collections.Generic;
    using System.Linq;
    using Ixsato.Licence.Database.Enums;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Answer of the record-rights routes: its results under their keys ("rights-of-user", "rights-of-group").
    /// </summary>
    public class RightsResponse<TRightEnum> : Dictionary<string, JToken>
    {
        /// <summary>
        /// The result under the key, or default when the answer has none.
        /// </summary>
        public TOut ReadResult<TOut>(string key)
        {
            return TryGetValue(key, out var value) && value != null
                ? value.ToObject<TOut>()
                : default(TOut);
        }

        /// <summary>
        /// The rights under the key, by context.
        /// </summary>
        public IDictionary<TRightEnum, RightAccess> ReadContextRight(string key)
        {
            return ReadResult<IEnumerable<ValueRights<TRightEnum>>>(key)?.ToDictionary(p => p.Context, p => p.Right);
        }
    }
}
