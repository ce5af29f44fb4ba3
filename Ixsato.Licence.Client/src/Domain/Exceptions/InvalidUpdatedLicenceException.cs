namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// Thrown when the licence received by an update is not valid.
    /// </summary>
    public class InvalidUpdatedLicenceException : Exception, IException
    {
        public InvalidUpdatedLicenceException()
            : base("The updated licence is not valid.")
        {
        }
    }
}
