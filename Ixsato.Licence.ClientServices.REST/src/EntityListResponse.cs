namespace Ixsato.Licence.ClientServices.REST
{
    using System.Collections.Generic;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Answer of the record-rights routes that list records: the records under their key ("entities").
    /// </summary>
    public class EntityListResponse<TEntity> : Dictionary<string, JToken>
    {
        /// <summary>
        /// The records under the key, or null when the answer has none.
        /// </summary>
        public TEntity[] ReadResult(string key)
        {
            return TryGetValue(key, out var value) && value != null
                ? value.ToObject<TEntity[]>()
                : null;
        }
    }
}
