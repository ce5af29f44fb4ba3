namespace Ixsato.Licence.Client.Domain.Answers
{
    public class ConnectionAnswer
    {
        /// <summary>
        /// The private constructor forces callers through CreateValid or CreateInvalid.
        /// </summary>
        private ConnectionAnswer()
        {
        }

        public bool SuccessfullyConnected { get; private set; } = false;
        public Exception Exception { get; private set; } = null!;

        /// <summary>
        /// Exception stays null on success despite null!, so check SuccessfullyConnected first.
        /// </summary>
        public static ConnectionAnswer CreateValid()
        {
            return new ConnectionAnswer { SuccessfullyConnected = true };
        }

        public static ConnectionAnswer CreateInvalid(Exception exception)
        {
            return new ConnectionAnswer { SuccessfullyConnected = false, Exception = exception };
        }
    }
}
