/*
 * Groups the email, code and new password of a password reset request; all three are nullable
 * strings that are left unchecked here.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Ixsato.Licence.Services.Models
{
    [ExcludeFromCodeCoverage]
    public class ResetPassword
    {
        #region Properties

        public string? Email { get; set; }
        public string? Code { get; set; }
        public string? Password { get; set; }

        #endregion

        #region Constructors

        [Pure]
        public ResetPassword() { }

        #endregion
    }
}
