/*
 * Code "InvalidUserId.X" maps to NotFoundException_InvalidUserId; a code naming no member leaves
 * InternalServerError.
 */
using System.Net;

namespace Ixsato.Licence.Services.Exceptions
{
    public partial class ApiNotFoundException
    {
        private ApiNotFoundException(HttpStatusCode httpStatusCode, string code, string message, ApiResponseException? response = null)
            : base(httpStatusCode, code, message, response)
        {
        }
    }
}
