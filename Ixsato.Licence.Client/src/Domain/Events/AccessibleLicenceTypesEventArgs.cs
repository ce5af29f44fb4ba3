/*
 * Event data pairing a ChangeOrigin with the accessible licence types; both are fixed in the
 * constructor, and the array handed out is the same instance passed in.
 */
using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.Client.Domain.Events
{
    public class AccessibleLicenceTypesEventArgs : EventArgs
    {
        private readonly ChangeOrigin _changeOrigin;
        private readonly LicenceType[] _accessibleLicenceTypes;

        public AccessibleLicenceTypesEventArgs(ChangeOrigin changeOrigin, LicenceType[] accessibleLicenceTypes)
        {
            _changeOrigin = changeOrigin;
            _accessibleLicenceTypes = accessibleLicenceTypes;
        }

        public ChangeOrigin ChangeOrigin => _changeOrigin;
        public LicenceType[] AccessibleLicenceTypes => _accessibleLicenceTypes;
    }
}
