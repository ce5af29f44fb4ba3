namespace Ixsato.Licence.Database.Models
{
    /// <summary>
    /// A Group record of the licence database, as the REST clients send and receive it.
    /// </summary>
    public class Group
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public int OrganizationId { get; set; }
    }
}
