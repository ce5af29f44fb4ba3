namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// Holds the error payload nested under Error. Code is a free string and is not mapped to
    /// ExceptionType.
    /// </summary>
    public class ApiServerErrorException
    {

        private string? code;

        /// <summary>
        /// Gets error code.
        /// </summary>
        public string? Code
        {
            get => code;
            set => code = value;
        }

        private string? message;
        /// <summary>
        /// Gets error message.
        /// </summary>
        public string? Message
        {
            get => message;
            set => message = value;
        }

        /// <summary>
        /// Inner details are kept as a flat string, not as a nested error.
        /// </summary>
        private string? innerError;

        /// <summary>
        /// Gets or sets inner error details.
        /// </summary>
        public string? InnerError
        {
            get => innerError;
            set => innerError = value;
        }

    }
}
