/*
 * Result of a disconnection attempt, holding a success flag and the exception behind a failure.
 * The constructor and setters are private, so instances come only from CreateValid or
 * CreateInvalid.
 */
using System;
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.Common.Licence;

public class DisconnectionAnswer
{
    public bool SuccessfullyDisconnected
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private set;
    }

    public Exception Exception
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private set;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private DisconnectionAnswer()
    {
    }

    /// <summary>
    /// Exception stays null, so check SuccessfullyDisconnected first.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static DisconnectionAnswer CreateValid()
    {
        var entity = new DisconnectionAnswer();
        entity.SuccessfullyDisconnected = true;

        return entity;
    }

    /// <summary>
    /// Stores the given exception unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static DisconnectionAnswer CreateInvalid(Exception exception)
    {
        var entity = new DisconnectionAnswer();
        entity.SuccessfullyDisconnected = false;
        entity.Exception = exception;

        return entity;
    }
}
