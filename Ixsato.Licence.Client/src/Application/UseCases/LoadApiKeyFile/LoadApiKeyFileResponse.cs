/*
 * Holds the outcome of loading an API key file, with an optional message and exception, and
 * converts it into a request result.
 */
using System;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Answers;

namespace Ixsato.Licence.Client.Application.UseCases.LoadApiKeyFile
{
    public class LoadApiKeyFileResponse : IUseCaseResponse
    {
        private readonly bool _success;
        private readonly string _message;
        private readonly Exception _exception;

        public bool Success => _success;

        public string Message => _message;

        public Exception Exception => _exception;

        public LoadApiKeyFileResponse(bool success, string message = null, Exception exception = null)
        {
            _success = success;
            _message = message;
            _exception = exception;
        }

        public RequestResult ToRequestResult()
        {
            // A successful result keeps only the message, while a failure carries both the message
            // and the exception into a bad-request result.
            return _success ? RequestResult.SuccessfulResult(_message) : RequestResult.BadRequestResult(_message, _exception);
        }
    }
}
