namespace Ixsato.Licence.Database.Models
{
    /// <summary>
    /// A Language record of the licence database, as the REST clients send and receive it.
    /// </summary>
    public class Language
    {
        public string? Code { get; set; }
    }
}
