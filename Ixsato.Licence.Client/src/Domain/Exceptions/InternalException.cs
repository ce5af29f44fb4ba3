namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// A fault inside the client itself rather than an answer of the licence server.
    /// </summary>
    public class InternalException : Exception, IException
    {
        public InternalException(string message)
            : base(message)
        {
        }
    }
}
