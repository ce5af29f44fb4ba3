namespace Ixsato.Licence.Database.Models
{
    /// <summary>
    /// An Organization record of the licence database, as the REST clients send and receive it.
    /// </summary>
    public class Organization
    {
    }
}
