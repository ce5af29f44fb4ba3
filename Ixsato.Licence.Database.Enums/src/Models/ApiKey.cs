using System;

namespace Ixsato.Licence.Database.Models
{
    /// <summary>
    /// An API key of a user: its name and the key itself.
    /// </summary>
    [Serializable]
    public class ApiKey
    {
        public string? Name { get; set; }
        public string? ApiKeyData { get; set; }
    }
}
