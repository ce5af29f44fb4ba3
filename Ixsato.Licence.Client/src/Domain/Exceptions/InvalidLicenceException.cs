namespace Ixsato.Licence.Client.Domain.Exceptions
{
    /// <summary>
    /// Thrown when the licence check fails. Code tells why (see Domain.Codes, or the code a failed
    /// request carries).
    /// </summary>
    public class InvalidLicenceException : Exception, IException
    {
        private readonly string? _code;

        public InvalidLicenceException(string? code)
            : base(code is null ? "The licence is not valid." : $"The licence is not valid ({code}).")
        {
            _code = code;
        }

        public string? Code => _code;
    }
}
