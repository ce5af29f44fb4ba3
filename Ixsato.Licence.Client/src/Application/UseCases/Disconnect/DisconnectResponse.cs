/*
 * Wraps the answer of a disconnection as a use-case response. Success is fixed to true and Message
 * to null, so callers read the outcome from Answer.
 */
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Answers;

namespace Ixsato.Licence.Client.Application.UseCases.Disconnect
{
    public class DisconnectResponse : IUseCaseResponse
    {
        private readonly DisconnectionAnswer _answer;

        public bool Success => true;

        public string Message => null;

        public DisconnectionAnswer Answer => _answer;

        public DisconnectResponse(DisconnectionAnswer answer)
        {
            this._answer = answer;
        }
    }
}
