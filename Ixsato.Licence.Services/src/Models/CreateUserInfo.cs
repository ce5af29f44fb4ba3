/*
 * Holds the email and optional settings for creating a user; the email is kept as a plain string
 * and is not parsed as a mail address here.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Net.Mail;

namespace Ixsato.Licence.Services.Models
{
    [ExcludeFromCodeCoverage]
    public class CreateUserInfo
    {
        #region Properties

        public string? Email { get; set; }
        public UserSettings? Settings { get; set; }

        #endregion

        #region Constructors

        [Pure]
        public CreateUserInfo() { }

        #endregion
    }
}
