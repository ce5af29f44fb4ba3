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
        public List<MigrationEntry> Entries { get; set; } = [];
    }
}
