/*
 * Pairs a user id with a password string as one plain data object.
 */
namespace Ixsato.Licence.Services.Models
{
    public class ResetUserPassword
    {
        public string UserId { get; set; }
        public string Password { get; set; }
    }
}
