/*
 * Bundles a target user id with a settings object holding a language code.
 */
namespace Ixsato.Licence.Services.Models
{
    public class UserSettings
    {
        public string LanguageCode { get; set; }
    }

    public class UserUpdateInfo
    {
        public string TargetUserId { get; set; }
        /// <summary>
        /// Null until set, since no default instance is created.
        /// </summary>
        public UserSettings Settings { get; set; }
    }
}
