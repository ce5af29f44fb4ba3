/*
 * Exception subtype that exposes a WebExceptionStatus only through its read-only Status property.
 */
using System.Net;

namespace Ixsato.Licence.Client.Domain.Exceptions
{
    public class ApiRequestException : Exception
    {
        private readonly WebExceptionStatus _status;

        public WebExceptionStatus Status => _status;
    }
}
