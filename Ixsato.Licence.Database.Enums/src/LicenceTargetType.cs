/*
 * Licence targets, user or hardware; zero, the default value, names neither.
 */
namespace Ixsato.Licence.Database.Enums
{
    public enum LicenceTargetType
    {
        User = 1,
        Hardware = 2,
    }
}
