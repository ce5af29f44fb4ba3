/*
 * Licence types are bit flags, and None is 0, so Share | Trial gives 10.
 */
namespace Ixsato.Licence.Client.Domain.Enums;

[Flags]
public enum LicenceType
{
    None = 0,
    Single = 1,
    Share = 2,
    StandAlone = 4,
    Trial = 8,
}
