namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// A failed request of a use case, with the context (use case, origin, token state) it failed
    /// in.
    /// </summary>
    public class IxsatoException : Exception, IException
    {
        private readonly string? _context;

        public IxsatoException(string? message, Exception? innerException, string? context)
            : base(message, innerException)
        {
            _context = context;
        }

        public string? Context => _context;
    }
}
