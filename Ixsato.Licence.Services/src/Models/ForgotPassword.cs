/*
 * Carries only the email string of a forgotten-password request; it stays null until set, and no
 * format check happens here.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Net.Mail;

namespace Ixsato.Licence.Services.Models
{
    [ExcludeFromCodeCoverage]
    public class ForgotPassword
    {
        #region Properties

        public string? Email { get; set; }

        #endregion

        #region Constructors

        [Pure]
        public ForgotPassword() { }

        #endregion
    }
}
