/*
 * Event data pairing a ChangeOrigin with a TokenState; the constructor stores both in readonly
 * fields, and getter-only properties expose them, so they never change.
 */
using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.Client.Domain.Events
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

        public ChangeOrigin ChangeOrigin => _changeOrigin;
        public TokenState TokenState => _tokenState;
    }
}
