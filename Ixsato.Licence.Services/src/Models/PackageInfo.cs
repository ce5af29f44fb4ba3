/*
 * Describes a package by its name, link, the licence type it accepts and an external integer id,
 * with no checks on any value.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using Ixsato.Licence.Database.Enums;

namespace Ixsato.Licence.Services.Models
{
    [ExcludeFromCodeCoverage]
    public class PackageInfo
    {
        #region Properties

        public string? Name { get; set; }
        public string? Link { get; set; }
        public LicenceType AcceptLicenceType { get; set; }
        public int ExternalId { get; set; }

        #endregion

        #region Constructors

        [Pure]
        public PackageInfo() { }

        #endregion
    }
}
