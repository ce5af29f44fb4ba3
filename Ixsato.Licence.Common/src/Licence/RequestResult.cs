/*
 * Carries the outcome of a request: a success flag, an optional exception and an optional data
 * string, all fixed at construction. Static helpers build plain results and typed RequestResult<T>
 * results that also hold a value.
 */
using System;

namespace Ixsato.Licence.Common.Licence
{
    public class RequestResult
    {
        private readonly bool _success;
        private readonly Exception _ex;
        private readonly string _data;

        public bool Success
        {
            get { return _success; }
        }

        public Exception Exception
        {
            get { return _ex; }
        }

        /// <summary>
        /// The message or code the result carries, such as a code of the client's Domain.Codes.
        /// </summary>
        public string Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Why the request failed: its data, else its exception's message. Null on success.
        /// </summary>
        public string ErrorMessage
        {
            // Data takes precedence over the exception. A failure with data "UserNotFound" and an
            // exception gives "UserNotFound"; with null data and an exception whose message is
            // "Timeout" it gives "Timeout"; with neither it gives null.
            get { return _success ? null : _data ?? _ex?.Message; }
        }

        public RequestResult(bool success, Exception ex = null)
        {
            // The two-argument constructor leaves Data null.
            _success = success;
            _ex = ex;
        }

        public RequestResult(bool success, Exception ex, string data)
            : this(success, ex)
        {
            _data = data;
        }

        public static RequestResult SuccessfulResult(string data)
        {
            return new RequestResult(true, null, data);
        }

        public static RequestResult BadRequestResult(string data, Exception ex)
        {
            // Builds a failure; the data and exception are stored as given, either may be null.
            return new RequestResult(false, ex, data);
        }

        public static RequestResult<T> CreateSuccess<T>(T result)
        {
            return new RequestResult<T>(true, result);
        }

        public static RequestResult<T> CreateFailure<T>(Exception ex)
        {
            // Passes default(T) as the value, such as null for reference types or 0 for int.
            return new RequestResult<T>(false, default(T), ex);
        }
    }

    public partial class RequestResult<T> : RequestResult
    {
        private readonly T _result;

        public T Result
        {
            get { return _result; }
        }
    }
}
