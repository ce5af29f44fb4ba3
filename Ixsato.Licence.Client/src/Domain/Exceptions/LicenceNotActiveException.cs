namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// Thrown when a sign-in leaves a token that cannot operate; the message is the server's.
    /// </summary>
    public class LicenceNotActiveException : Exception, IException
    {
        public LicenceNotActiveException(string message)
            : base(message)
        {
        }
    }
}
