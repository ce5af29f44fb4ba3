/*
 * Maps between API error responses and exception objects. FromResponse looks up a factory method
 * by the response's Type and invokes it, falling back to an unknown-error exception. The factories
 * come from a map built by reflection on first lookup and cached in a static field for later
 * calls. CreateResponse goes the other way, packing the stored status code, type, message and data
 * into a new response. Default picks a server or client exception from the numeric status code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// The base class for client and server exception
    /// </summary>
    public abstract partial class ApiException : Exception
    {
        /// <summary>
        /// StatusCode reads its value from this response: the one received, else the one the
        /// exception creates.
        /// </summary>
        private readonly ApiResponseException response;

        /// <summary>
        /// Gets the api response exception
        /// </summary>
        protected ApiResponseException Response
        {
            get => response;
        }

        /// <summary>
        /// Gets the http status code
        /// </summary>
        public System.Net.HttpStatusCode StatusCode
        {
            // Reads from the response object, not from httpStatusCode, which is what
            // CreateResponse uses.
            get => response.StatusCode;
        }

        private readonly System.Net.HttpStatusCode httpStatusCode;
        /// <summary>
        /// Gets the response error type
        /// </summary>
        public virtual ExceptionType ExceptionType { get => exceptionType; }

        private readonly ExceptionType exceptionType;

        private readonly Dictionary<string, object>? datas;

        /// <summary>
        /// Gets the response datas
        /// </summary>
        public virtual Dictionary<string, object>? Datas
        {
            get => datas;
        }
        /// <summary>
        /// Builds a fresh response on each call; the data dictionary is passed by reference, not
        /// copied.
        /// </summary>
        public virtual ApiResponseException CreateResponse()
            => new ApiResponseException()
            {
                StatusCode = httpStatusCode,
                Type = exceptionType,
                Message = Message,
                Datas = datas
            };


        /// <summary>
        /// Null until the first TryGetExceptionFactory call fills it; it is then reused for the
        /// rest of the process.
        /// </summary>
        private static Dictionary<ExceptionType, System.Reflection.MethodInfo>? _exceptionFactories = null;


        /// <summary>
        /// Create Default error of specefied client or server error code
        /// </summary>
        /// <param name="code">The http status code</param>
        /// <param name="message">The error message</param>
        /// <returns>The ApiException</returns>
        public static ApiException Default(System.Net.HttpStatusCode code, string? message)
        {
            // Codes 500 to 599 count as server errors, so 503 with a null message gives "Server
            // Error [Code:503]". Any other code, such as 404, becomes a client exception that gets
            // the message and the fallback text as separate arguments.
            if ((int)code >= 500 && (int)code < 600)
                return new ApiServerException(code, "Unknown", message ?? $"Server Error [Code:" + ((int)code).ToString() +"]");
            else
                return new ApiClientException(code, "Unknown", message, "Client Error [Code:"+((int)code).ToString()+"]");

        }

        /// <summary>
        /// Converts the api error response package into user defined exception.
        /// </summary>
        /// <param name="response">The api error response</param>
        /// <returns>ApiException</returns>
        public static ApiException FromResponse(ApiResponseException response)
        {
            // A null response skips the lookup, because reading response.Type would throw.
            if (response is null)
            {
                return ApiExceptionFactory.UnknownApiException.CreateInstance(null);
            }

            if(TryGetExceptionFactory(response.Type, out var factoryMethod))
            {
                // Only reached when the map holds a method for this type.
                return _createInstance(factoryMethod, response);
            }

            // Types without a registered factory end here instead of throwing.
            return ApiExceptionFactory.UnknownApiException.CreateInstance(response);
        }


        internal static bool TryGetExceptionFactory(ExceptionType exceptionType, out System.Reflection.MethodInfo factoryMethod)
        {
            if (_exceptionFactories is null)
            {
                // Keeps only static non-public methods on concrete, non-generic ApiException
                // subclasses that carry the attribute, return exactly their declaring type and
                // take a single ApiResponseException. Entries tagged InternalServerError are
                // dropped, since that is also the value used when the attribute cannot be read.
                // ToDictionary throws if two methods share one type.
                _exceptionFactories = System.Reflection.Assembly.GetExecutingAssembly().GetTypes()
                    .Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericType && !t.IsInterface && t.IsSubclassOf(typeof(ApiException)))
                    .SelectMany(type =>
                        type
                            .GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                            .Where(x =>
                                x.IsDefined(typeof(ExceptionFactoryAttribute))
                                && x.ReturnType == type
                                && x.GetParameters().Length == 1
                                && x.GetParameters()[0].ParameterType == typeof(ApiResponseException)
                            )
                            .Select(x => (
                                    attr: (
                                            x
                                            .GetCustomAttributes(typeof(ExceptionFactoryAttribute), false)
                                            .FirstOrDefault()
                                            as ExceptionFactoryAttribute 
                                          )?.Type ?? ExceptionType.InternalServerError,
                                    method: x
                                ))
                        ).Where(x=>x.attr != ExceptionType.InternalServerError)
                        .ToDictionary(x => x.attr, x => x.method);
            }
            // On a miss this returns false and leaves factoryMethod null.
            return _exceptionFactories.TryGetValue(exceptionType, out factoryMethod);
        }

        private static ApiException _createInstance(System.Reflection.MethodInfo factoryMethod, ApiResponseException response)
        {
            // Static method, so the target is null. An exception thrown inside the factory arrives
            // wrapped in a TargetInvocationException.
            return (ApiException)factoryMethod.Invoke(null, new object[] { response });
        }
    }
}
