/*
 * Describes the contents of a licence file: package id, hardware id, expiry date, trial flag and
 * an optional string-to-string metadata map.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Ixsato.Licence.Services.Models
{
    [ExcludeFromCodeCoverage]
    public class LicenceFileInfo
    {
        #region Properties

        public int PackageId { get; set; }
        public string? HardwareId { get; set; }
        public DateTime ExpirationDate { get; set; }
        public bool Trial { get; set; }
        /// <summary>
        /// Stays null unless assigned, so readers must check it before enumerating.
        /// </summary>
        public IDictionary<string, string>? Metadatas { get; set; }

        #endregion

        #region Constructors

        [Pure]
        public LicenceFileInfo() { }

        #endregion
    }
}
