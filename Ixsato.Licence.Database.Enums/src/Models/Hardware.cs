namespace Ixsato.Licence.Database.Models
{
    /// <summary>
    /// A Hardware record of the licence database, as the REST clients send and receive it.
    /// </summary>
    public class Hardware
    {
        public string? Id { get; set; }
    }
}
