/*
 * Change kinds; None is -1, so the default value zero means Added.
 */
namespace Ixsato.Licence.Database.Enums
{
    public enum UpdateType
    {
        None = -1,
        Added = 0,
        Modified = 1,
        Deleted = 2
    }
}
