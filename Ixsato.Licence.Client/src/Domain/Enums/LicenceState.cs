/*
 * Licence states are bit flags with power-of-two values, so they combine: Invalid | LicenceExpired
 * is 20.
 */
namespace Ixsato.Licence.Client.Domain.Enums;

[Flags]
public enum LicenceState
{
    NotLoaded = 1,
    Valid = 2,
    Invalid = 4,
    InvalidHID = 8,
    LicenceExpired = 16,
}
