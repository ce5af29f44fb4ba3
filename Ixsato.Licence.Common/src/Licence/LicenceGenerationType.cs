/*
 * Lists the ways a licence can be generated: Invalid is -1, Auto is 0 and Manual is 1.
 */
namespace Ixsato.Licence.Common.Licence
{
    public enum LicenceGenerationType
    {
        Invalid = -1,
        Auto = 0x0000,
        Manual,
    }
}
