namespace Ixsato.Licence.Database.Models
{
    /// <summary>
    /// A Licence record of the licence database, as the REST clients send and receive it.
    /// </summary>
    public class Licence
    {
    }
}
