/*
 * Stores the typed result; the success flag and exception go to the base.
 */
using System;

namespace Ixsato.Licence.Common.Licence
{
    public partial class RequestResult<T>
    {
        public RequestResult(bool success, T result, Exception ex = null) : base(success, ex)
        {
            _result = result;
        }
    }
}
