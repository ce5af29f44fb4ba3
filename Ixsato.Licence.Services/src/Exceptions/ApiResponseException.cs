using System;
using System.Collections.Generic;
using System.Net;

namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// The response error exception received when http status is not `200 OK`
    /// </summary>
    public class ApiResponseException
    {
        private string? message;

        /// <summary>
        /// The response error Message
        /// </summary>
        public string? Message
        {
            get => message;
            set => message = value;
        }

        private HttpStatusCode httpStatusCode;

        /// <summary>
        /// The http status code
        /// </summary>
        public HttpStatusCode StatusCode
        {
            get => httpStatusCode;
            set => httpStatusCode = value;
        }

        private ExceptionType type;

        /// <summary>
        /// The error type
        /// </summary>
        public ExceptionType Type
        {
            get => type;
            set => type = value;
        }

        private Dictionary<string, object>? datas;

        /// <summary>
        /// The datas attached to the response error
        /// </summary>
        public Dictionary<string, object>? Datas
        {
            get => datas;
            set => datas = value;
        }


        /// <summary>
        /// Convert Exception into ApiResponseException. Its datas hold the "Description" (the
        /// exception's message) and "MethodName" (the throwing method, else "UnknownSource") that
        /// the MethodError factory reads.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <returns>ApiResponseException</returns>
        public static ApiResponseException FromException(Exception ex)
            => new ApiResponseException()
            {
                StatusCode = HttpStatusCode.InternalServerError,
                Type = ExceptionType.InternalServerErrorException_MethodError,
                Message = ex.Message,
                Datas = new Dictionary<string, object>(ex.Data.Count)
                {
                    { "Description", ex.Message },
                    { "MethodName", ex.TargetSite?.Name ?? "UnknownSource" }
                }
            };
    }
}
