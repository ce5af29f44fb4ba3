/*
 * Immutable holder for whether a disconnection succeeded. Unlike ConnectionEventArgs, it does not
 * derive from EventArgs.
 */
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.Common.Licence;

public class DisconnectionEventArgs
{
    private readonly bool _successfullyDisconnected;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DisconnectionEventArgs(bool successfullyDisconnected)
    {
        _successfullyDisconnected = successfullyDisconnected;
    }

    public bool SuccessfullyDisconnected
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => _successfullyDisconnected;
    }
}
