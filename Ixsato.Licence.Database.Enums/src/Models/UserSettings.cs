namespace Ixsato.Licence.Database.Models
{
    /// <summary>
    /// The settings of a User record: its language code.
    /// </summary>
    public class UserSettings
    {
        public string? LanguageCode { get; set; }
    }
}
