/*
 * Connection kinds; None is zero, so it is the default value.
 */
namespace Ixsato.Licence.Database.Enums
{
    public enum ConnectionType
    {
        None = 0,
        Web = 1,
        Application = 2,
        ApiKey = 3
    }
}
