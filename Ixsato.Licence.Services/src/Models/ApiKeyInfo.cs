/*
 * Carries an API key's active flag and optional description as a mutable data holder that is
 * excluded from code coverage.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Ixsato.Licence.Services.Models
{
    [ExcludeFromCodeCoverage]
    public class ApiKeyInfo
    {
        #region Properties

        public bool IsActive { get; set; }
        public string? Description { get; set; }

        #endregion

        #region Constructors

        [Pure]
        public ApiKeyInfo() { }

        #endregion
    }
}
