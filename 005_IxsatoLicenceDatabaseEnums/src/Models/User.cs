namespace Ixsato.Licence.Database.Models
{
    /// <summary>
    /// A User record of the licence database, as the REST clients send and receive it.
    /// </summary>
    public class User
    {
    }
}
