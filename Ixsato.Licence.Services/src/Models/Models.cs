using System;

namespace Ixsato.Licence.Services.Models
{
    [Serializable]
    public class Token
    {
        /// <summary>
        /// The parameterless constructor lets serializers and binders create an empty instance and
        /// fill the properties afterwards.
        /// </summary>
        public Token() { }

        /// <summary>
        /// Stores each argument as given. The privateToken array is kept by reference, not copied.
        /// </summary>
        public Token(string userId, string userMail, DateTime expirationDate, bool isAccepted, byte[] privateToken)
        {
            UserId = userId;
            UserMail = userMail;
            ExpirationDate = expirationDate;
            IsAccepted = isAccepted;
            PrivateToken = privateToken;
        }

        public string UserId { get; set; }
        public string UserMail { get; set; }
        public DateTime ExpirationDate { get; set; }
        public bool IsAccepted { get; set; }
        public byte[] PrivateToken { get; set; }

        /// <summary>
        /// The token as the requests carry it: PrivateToken in Base64, as JSON carries a byte array;
        /// null while PrivateToken is.
        /// </summary>
        public string TokenString => PrivateToken is null ? null : Convert.ToBase64String(PrivateToken);

        /// <summary>
        /// The token value a REST request sends (the same as TokenString).
        /// </summary>
        public string LICENCEINFOID => TokenString;
    }

    [Serializable]
    public class UserInfo
    {
        public string Id { get; set; }
        public string Mail { get; set; }

        /// <summary>
        /// Always true. No instance of this type ever reports that the user is missing.
        /// </summary>
        public bool Exists => true;
    }
}
