namespace Ixsato.Licence.Database.Models
{
    /// <summary>
    /// A Licence record of the licence database, as the REST clients send and receive it.
    /// </summary>
    public class Licence
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public string? UserId { get; set; }
        public string? HardwareId { get; set; }
        public User? User { get; set; }
    }
}
