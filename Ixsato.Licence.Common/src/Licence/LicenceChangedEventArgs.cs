/*
 * Event data for a licence change. It pairs where the change came from with the licence state
 * after it, and both values are read-only once the object is constructed.
 */
using System;
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.Common.Licence;

public class LicenceChangedEventArgs : EventArgs
{
    private readonly ChangeOrigin _changeOrigin;
    private readonly LicenceState _licenceState;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public LicenceChangedEventArgs(ChangeOrigin changeOrigin, LicenceState licenceState)
    {
        _changeOrigin = changeOrigin;
        _licenceState = licenceState;
    }

    public ChangeOrigin ChangeOrigin
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => _changeOrigin;
    }

    public LicenceState LicenceState
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => _licenceState;
    }
}
