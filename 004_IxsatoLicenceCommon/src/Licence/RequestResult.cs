using System;

namespace Ixsato.Licence.Common.Licence
{
    public class RequestResult
    {
        private readonly bool _success;
        private readonly Exception _ex;

        public bool Success
        {
            get { return _success; }
        }

        public Exception Exception
        {
            get { return _ex; }
        }

        public RequestResult(bool success, Exception ex = null)
        {
            _success = success;
            _ex = ex;
        }

        public static RequestResult<T> CreateSuccess<T>(T result)
        {
            return new RequestResult<T>(true, result);
        }

        public static RequestResult<T> CreateFailure<T>(Exception ex)
        {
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
