/*
 * Pairs the current and new password strings for a password change; both may be null, and nothing
 * here compares or checks them.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Ixsato.Licence.Services.Models
{
    [ExcludeFromCodeCoverage]
    public class ChangePassword
    {
        #region Properties

        public string? OldPassword { get; set; }
        public string? NewPassword { get; set; }

        #endregion

        #region Constructors

        [Pure]
        public ChangePassword() { }

        #endregion
    }
}
