namespace Ixsato.Licence.Database.Models
{
    /// <summary>
    /// An Organization record of the licence database, as the REST clients send and receive it.
    /// </summary>
    public class Organization
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public string? Address { get; set; }
        public string? Url { get; set; }
        public bool IsAdministration { get; set; }
        public string? PreferredLanguageCode { get; set; }
    }
}
