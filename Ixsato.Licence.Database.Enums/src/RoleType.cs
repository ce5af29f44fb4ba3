/*
 * Obsolete role levels from Client 0 to SuperAdministrator 4; any use draws a compiler warning.
 */
using System;

namespace Ixsato.Licence.Database.Enums
{
    [Obsolete("Should be replaced by the new rights management system")]
    public enum RoleType
    {
        Client = 0,
        Commercial = 1,
        Developper = 2,
        Administrator = 3,
        SuperAdministrator = 4
    }
}
