namespace Ixsato.Licence.Client.Domain.Models
{
    /// <summary>
    /// The licence loaded in the session: what the validator read from the stored licence. Inside
    /// Ixsato.Licence.Client.* write Domain.Models.Licence, since a bare Licence names the namespace
    /// Ixsato.Licence.
    /// </summary>
    public partial class Licence
    {
        /// <summary>
        /// Hardware id the licence is bound to.
        /// </summary>
        public string? HardwareId { get; set; }

        public string? ShopURL { get; set; }

        public string? ShopText { get; set; }

        /// <summary>
        /// DateTime.MinValue while no licence is loaded.
        /// </summary>
        public DateTime ExpirationDate { get; set; } = DateTime.MinValue;
    }
}
