/*
 * Describes a group by its name and the numeric id of its organization; the class is sealed, so it
 * cannot be subclassed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Ixsato.Licence.Services.Models
{
    [ExcludeFromCodeCoverage]
    public sealed class GroupInfo
    {
        #region Properties

        public string? Name { get; set; }
        public int OrganizationId { get; set; }

        #endregion

        #region Constructors

        [Pure]
        public GroupInfo() { }

        #endregion
    }
}
