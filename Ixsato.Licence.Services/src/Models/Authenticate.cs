/*
 * Bundles the credentials for an authentication request: a connection type plus an optional login,
 * password, hardware id and API key, none of which is checked here.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using Ixsato.Licence.Database.Enums;

namespace Ixsato.Licence.Services.Models
{
    [ExcludeFromCodeCoverage]
    public class Authenticate
    {
        #region Properties

        /// <summary>
        /// Site or Application
        /// </summary>
        public ConnectionType ConnectionType { get; set; }
        /// <summary>
        /// All four string properties stay null until set, so readers must handle their absence.
        /// </summary>
        public string? Login { get; set; }
        public string? Password { get; set; }
        public string? HardwareId { get; set; }
        public string? ApiKey { get; set; }

        #endregion

        #region Constructors

        [Pure]
        public Authenticate() { }

        #endregion
    }
}
