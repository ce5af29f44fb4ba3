/*
 * Access states as bit flags that can be combined, so Denied with Inherited gives 5.
 */
using System;

namespace Ixsato.Licence.Database.Enums
{
    [Flags]
    public enum RightAccess
    {
        None = 0,
        Denied = 1,
        Allowed = 2,
        Inherited = 4
    }
}
