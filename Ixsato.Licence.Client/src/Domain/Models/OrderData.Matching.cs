using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.Client.Domain.Models
{
    public partial class OrderData
    {
        /// <summary>
        /// Serial number of the order: its id.
        /// </summary>
        public string SerialNo => Id.ToString();

        /// <summary>
        /// True when the order is of the licence type. Orders name no platform, so the bitness does
        /// not decide.
        /// </summary>
        public bool IsForOSIxsato(LicenceType licenceType, int bitness)
        {
            return (LicenceType & licenceType) != 0;
        }
    }
}
