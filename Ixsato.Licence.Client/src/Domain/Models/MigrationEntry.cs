/*
 * One migration record of Email, AppId and MigrationTarget; Email stays null until assigned.
 */
using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.Client.Domain.Models
{
    public class MigrationEntry
    {
        public string Email { get; set; } = null!;
        public int AppId { get; set; }
        public MigrationTarget Target { get; set; }
    }
}
