/*
 * Reports whether proxy settings were saved, with the exception on failure; outside this assembly
 * instances come only from CreateValid and CreateInvalid, since the constructor is internal.
 */
using System;

namespace Ixsato.Licence.Common.Licence
{
    public class SaveProxyAnswer
    {
        public bool SuccessfullySaved { get; private set; }
        
        public Exception Exception { get; private set; }

        internal SaveProxyAnswer()
        {
        }

        public static SaveProxyAnswer CreateValid()
        {
            return new SaveProxyAnswer
            {
                SuccessfullySaved = true
            };
        }

        public static SaveProxyAnswer CreateInvalid(Exception exception)
        {
            // The given exception may be null; nothing checks it.
            return new SaveProxyAnswer
            {
                SuccessfullySaved = false,
                Exception = exception
            };
        }
    }
}
