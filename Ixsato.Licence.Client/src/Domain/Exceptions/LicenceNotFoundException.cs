namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// Thrown when no licence is stored or the licence file cannot be read.
    /// </summary>
    public class LicenceNotFoundException : Exception, IException
    {
        public LicenceNotFoundException()
            : base("The licence was not found.")
        {
        }
    }
}
