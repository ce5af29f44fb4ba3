/*
 * Holds a LanguageCode, null until set despite its non-nullable declaration.
 */
namespace Ixsato.Licence.Client.Domain.Models
{
    public class UserSettings
    {
        public string LanguageCode { get; set; } = null!;
    }
}
