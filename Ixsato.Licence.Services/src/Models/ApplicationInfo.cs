/*
 * Holds an application's name, trial length in days, public flag and optional master key bytes as
 * settable properties with no validation.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Ixsato.Licence.Services.Models
{
    [ExcludeFromCodeCoverage]
    public class ApplicationInfo
    {
        #region Properties

        public string? Name { get; set; }

        /// <summary>
        /// Unsigned, so the trial length cannot be negative; zero is not rejected here.
        /// </summary>
        public uint TrialLicenceDays { get; set; }
        public bool IsPublic { get; set; }
        public byte[]? MasterKey { get; set; }

        #endregion

        #region Constructors

        [Pure]
        public ApplicationInfo() { }

        #endregion
    }
}
