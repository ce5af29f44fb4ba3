/*
 * General right kinds; Administration, numbered 1, carries the Administration attribute.
 */
namespace Ixsato.Licence.Database.Enums
{
    public enum RightType
    {
        [Administration]
        Administration = 1,
    }
}
