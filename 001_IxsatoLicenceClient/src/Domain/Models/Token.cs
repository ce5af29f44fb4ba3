namespace Ixsato.Licence.Client.Domain.Models
{
    /// <summary>
    /// Marked serializable so stored sign-in tokens can be saved and read back.
    /// </summary>
    [Serializable]
    public class Token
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
    }
}
