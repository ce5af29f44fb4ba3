/*
 * Event data pairing a change origin with a set of licence types; both are set once by the
 * constructor and only read afterwards through getters.
 */
using System;
using System.Runtime.CompilerServices;
using Ixsato.Licence.Database.Enums;

namespace Ixsato.Licence.Common.Licence;

public class AccessibleLicenceTypesEventArgs : EventArgs
{
    private readonly ChangeOrigin                changeOrigin;
    private readonly LicenceType[]               accessibleLicenceTypes;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public AccessibleLicenceTypesEventArgs(ChangeOrigin changeOrigin, LicenceType [] accessibleLicenceTypes)
    {
        this.changeOrigin           = changeOrigin;
        // The array is stored as passed, not copied, so the caller and every handler share the
        // same array instance.
        this.accessibleLicenceTypes = accessibleLicenceTypes;
    }

    public ChangeOrigin ChangeOrigin { [MethodImpl(MethodImplOptions.NoInlining)] get => changeOrigin; }

    public LicenceType[] AccessibleLicenceTypes { [MethodImpl(MethodImplOptions.NoInlining)] get => accessibleLicenceTypes; }
}
