/*
 * Event data pairing a ChangeOrigin with a LicenceState; the constructor stores both in readonly
 * fields, and getter-only properties expose them, so they never change.
 */
using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.Client.Domain.Events
{
    public class LicenceChangedEventArgs : EventArgs
    {
        private readonly ChangeOrigin _changeOrigin;
        private readonly LicenceState _licenceState;

        public LicenceChangedEventArgs(ChangeOrigin changeOrigin, LicenceState licenceState)
        {
            _changeOrigin = changeOrigin;
            _licenceState = licenceState;
        }

        public ChangeOrigin ChangeOrigin => _changeOrigin;
        public LicenceState LicenceState => _licenceState;
    }
}
