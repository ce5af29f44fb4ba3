using Ixsato.Licence.Client.Domain.Enums;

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

        /// <summary>
        /// The answer of a finished request. The licence types the user can reach after it are read
        /// from the manager, not kept here.
        /// </summary>
        public ConnectionAnswer(RequestResult requestResult, LicenceType[]? accessibleLicenceTypes = null)
        {
            SuccessfullyConnected = requestResult.Success;
            Exception = requestResult.Exception;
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
