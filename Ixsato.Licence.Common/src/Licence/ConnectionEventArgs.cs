/*
 * Immutable event data for a connection attempt. It tells whether the attempt succeeded and
 * whether it was a reconnect rather than a first connection, and both values are fixed at
 * construction.
 */
using System;
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.Common.Licence;

public class ConnectionEventArgs : EventArgs
{
    private readonly bool _successfullyConnected;
    private readonly bool _isReconnect;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ConnectionEventArgs(bool successfullyConnected, bool isReconnect)
    {
        _successfullyConnected = successfullyConnected;
        _isReconnect = isReconnect;
    }

    public bool SuccessfullyConnected
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => _successfullyConnected;
    }

    public bool IsReconnect
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => _isReconnect;
    }
}
