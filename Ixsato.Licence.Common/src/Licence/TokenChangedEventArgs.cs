/*
 * Event data for a token change, carrying where the change came from and the token state it led
 * to; both values are fixed at construction.
 */
using System;

namespace Ixsato.Licence.Common.Licence
{
    public class TokenChangedEventArgs : EventArgs
    {
        private readonly ChangeOrigin _changeOrigin;
        private readonly TokenState _tokenState;

        public TokenChangedEventArgs(ChangeOrigin changeOrigin, TokenState tokenState)
        {
            _changeOrigin = changeOrigin;
            _tokenState = tokenState;
        }

        public ChangeOrigin ChangeOrigin
        {
            get { return _changeOrigin; }
        }

        public TokenState TokenState
        {
            get { return _tokenState; }
        }
    }
}
