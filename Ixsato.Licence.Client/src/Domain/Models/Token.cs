using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.Client.Domain.Models
{
    /// <summary>
    /// Marked serializable so stored sign-in tokens can be saved and read back.
    /// </summary>
    [Serializable]
    public partial class Token
    {
        /// <summary>
        /// Leaves UserId, UserMail and PrivateToken null until set.
        /// </summary>
        public Token()
        {
        }

        /// <summary>
        /// Keeps the given privateToken array reference as passed, without copying.
        /// </summary>
        public Token(string userId, string userMail, DateTime expirationDate, bool isAccepted, byte[] privateToken)
        {
            UserId = userId;
            UserMail = userMail;
            ExpirationDate = expirationDate;
            IsAccepted = isAccepted;
            PrivateToken = privateToken;
        }

        public string UserId { get; set; } = null!;
        public string UserMail { get; set; } = null!;
        public DateTime ExpirationDate { get; set; }
        public bool IsAccepted { get; set; } = false;
        public byte[] PrivateToken { get; set; } = null!;

        /// <summary>
        /// The private token as the text the licence server takes back (Base64, the form it is
        /// serialized in); null while PrivateToken is unset.
        /// </summary>
        public string? AccessToken => PrivateToken == null ? null : Convert.ToBase64String(PrivateToken);

        /// <summary>
        /// Licence server the token was obtained from.
        /// </summary>
        public string? Host { get; set; }

        /// <summary>
        /// State of the token, set by the session when it takes the token.
        /// </summary>
        public TokenState State { get; set; } = TokenState.None;

        public TokenType Type { get; set; } = TokenType.None;

        /// <summary>
        /// Type and expiration dates of the licence obtained with this token.
        /// TrueLicenceExpirationDate differs from LicenceExpirationDate only for a borrowed shared
        /// licence.
        /// </summary>
        public LicenceType LicenceType { get; set; } = LicenceType.None;

        public bool IsBorrowShareLicence { get; set; }

        public DateTime LicenceExpirationDate { get; set; } = DateTime.MinValue;

        public DateTime TrueLicenceExpirationDate { get; set; } = DateTime.MinValue;
    }
}
