namespace Ixsato.Licence.Client.Domain.Models
{
    /// <summary>
    /// Migration settings. The four URL strings start as null!, so whoever loads this must fill
    /// them. Entries starts empty, never null.
    /// </summary>
    public class MigrationConfig
    {
        public string Auth0BaseUrl { get; set; } = null!;
        public string BffBaseUrl { get; set; } = null!;
        public string RedirectUrl { get; set; } = null!;
        public string TenDukeUrl { get; set; } = null!;

        /// <summary>
        /// Licence server address and API key (the file's LicenceServer* or Alm* keys), the
        /// licensed item, customer, product, sales partner and hash string (hexadecimal). Each is
        /// null until the file sets it.
        /// </summary>
        public string? LicenceServerUrl { get; set; }
        public string? LicenceServerApiKey { get; set; }
        public string? LicensedItem { get; set; }
        public string? Customer { get; set; }
        public string? Product { get; set; }
        public string? SalesPartner { get; set; }
        public string? HashStringHex { get; set; }
        public List<MigrationEntry> Entries { get; set; } = [];
    }
}
