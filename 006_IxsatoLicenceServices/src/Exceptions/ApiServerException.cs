using System.Net;

namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// A server error (5xx) that no other exception names.
    /// </summary>
    public class ApiServerException : ApiException
    {
        public ApiServerException(HttpStatusCode httpStatusCode, string code, string message)
            : base(httpStatusCode, code, message)
        {
        }
    }
}
