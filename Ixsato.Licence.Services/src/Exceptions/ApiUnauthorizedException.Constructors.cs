/*
 * Private 401 constructors; code "DeviceLimit" gives UnauthorizedException_DeviceLimit, and the
 * response or datas go on to ApiException.
 */
using System.Collections.Generic;
using System.Net;

namespace Ixsato.Licence.Services.Exceptions
{
    public partial class ApiUnauthorizedException
    {
        private ApiUnauthorizedException(HttpStatusCode httpStatusCode, string code, string message, ApiResponseException? response = null)
            : base(httpStatusCode, code, message, response)
        {
        }

        /// <summary>
        /// The ! only quiets nullability checks; the same dictionary is stored as datas.
        /// </summary>
        private ApiUnauthorizedException(HttpStatusCode httpStatusCode, string code, string message, Dictionary<string, object?> datas)
            : base(httpStatusCode, code, message, datas: datas!)
        {
        }
    }
}
