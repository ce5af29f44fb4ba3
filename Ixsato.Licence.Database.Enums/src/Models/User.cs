namespace Ixsato.Licence.Database.Models
{
    /// <summary>
    /// A User record of the licence database, as the REST clients send and receive it.
    /// </summary>
    public class User
    {
        public string? Id { get; set; }
        public string? Mail { get; set; }
        public string? Email { get; set; }
        public UserSettings? Settings { get; set; }
    }
}
