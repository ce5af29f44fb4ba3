/*
 * Carries an organization's name, address, URL, administration flag and preferred language code;
 * every value except the flag is an optional string, and the sealed class validates none of them.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Ixsato.Licence.Services.Models
{
    [ExcludeFromCodeCoverage]
    public sealed class OrganizationInfo
    {
        #region Properties

        public string? Name { get; set; }
        public string? Address { get; set; }
        public string? Url { get; set; }
        /// <summary>
        /// Defaults to false when not set.
        /// </summary>
        public bool IsAdministration { get; set; }
        public string? PreferredLanguageCode { get; set; }

        #endregion

        #region Constructors

        [Pure]
        public OrganizationInfo() { }

        #endregion
    }
}
