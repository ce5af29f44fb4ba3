using System.Collections.Generic;
using System.Net;

namespace Ixsato.Licence.Services.Exceptions
{
    public abstract partial class ApiException
    {
        protected const HttpStatusCode http401 = HttpStatusCode.Unauthorized;
        protected const HttpStatusCode http404 = HttpStatusCode.NotFound;
        protected const HttpStatusCode http500 = HttpStatusCode.InternalServerError;

        /// <summary>
        /// Initializes a new instance with its error type. The datas are the given ones, else the response's;
        /// without a response, the one this exception creates stands for it.
        /// </summary>
        protected ApiException(HttpStatusCode httpStatusCode, ExceptionType exceptionType, string? message, ApiResponseException? response = null, Dictionary<string, object>? datas = null)
            : base(message)
        {
            this.httpStatusCode = httpStatusCode;
            this.exceptionType = exceptionType;
            this.datas = datas ?? response?.Datas;
            this.response = response ?? CreateResponse();
        }

        /// <summary>
        /// Initializes a new instance from an error code: the part before the first '.' names the
        /// error type inside the class's own block (code "NoLicence" in ApiNotFoundException is
        /// NotFoundException_NoLicence). A code that names none gives InternalServerError.
        /// </summary>
        protected ApiException(HttpStatusCode httpStatusCode, string code, string? message, ApiResponseException? response = null, Dictionary<string, object>? datas = null)
            : this(httpStatusCode, ExceptionType.InternalServerError, message, response, datas)
        {
            if (Enum.TryParse($"{GetType().Name.Substring("Api".Length)}_{code.Split('.')[0]}", out ExceptionType type))
                exceptionType = type;
            this.response = response ?? CreateResponse();
        }
    }
}
