/*
 * Application rights numbered 1 to 6, with only Administration carrying the Administration
 * attribute.
 */
namespace Ixsato.Licence.Database.Enums
{
    public enum ApplicationRightType
    {
        [Administration]
        Administration = 1,
        Read = 2,
        Edit = 3,
        Delete = 4,
        AssociateToPackage = 5,
        AssemblyProtection = 6,
    }
}
