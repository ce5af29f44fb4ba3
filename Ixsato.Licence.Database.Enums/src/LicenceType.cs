/*
 * Licence kinds as bit flags that can be combined, so Single with Share gives 3.
 */
using System;

namespace Ixsato.Licence.Database.Enums
{
    [Flags]
    public enum LicenceType
    {
        None = 0,
        Single = 1,
        Share = 2,
        StandAlone = 4
    }
}
