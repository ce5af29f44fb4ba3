using Ixsato.Licence.Client.Domain.Protocol;

namespace Ixsato.Licence.Client.Domain.Models
{
    public partial class Token
    {
        /// <summary>
        /// Hardware ids of the machine the token is used on; the session fills them.
        /// </summary>
        public HardwareAttributes Attributes { get; set; } = new HardwareAttributes();

        /// <summary>
        /// True when this machine's hardware ids cannot be used with the token; null until the
        /// session decides.
        /// </summary>
        public bool? IsHardwareIdsDisabled { get; set; }

        /// <summary>
        /// Serial number the token's licences are filed under: the user's id.
        /// </summary>
        public string SerialNumber => UserId;

        /// <summary>
        /// The hardware id registered for the user when it is not the one of this token's machine;
        /// null when none is missing.
        /// </summary>
        public string? GetUnresolvedMissingHardwareIds(HardwareAttributes? attributes)
        {
            return !string.IsNullOrEmpty(attributes?.HardwareId) && attributes.HardwareId != Attributes.HardwareId ? attributes.HardwareId : null;
        }
    }
}
