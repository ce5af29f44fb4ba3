/*
 * Result of a connection attempt, holding a success flag and the exception behind a failure. The
 * constructor and setters are private, so instances come only from CreateValid or CreateInvalid.
 */
using System;
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.Common.Licence;

public class ConnectionAnswer
{
    public bool SuccessfullyConnected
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
    private ConnectionAnswer()
    {
    }

    /// <summary>
    /// Exception stays null, so read SuccessfullyConnected before relying on Exception.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ConnectionAnswer CreateValid()
    {
        var entity = new ConnectionAnswer();
        entity.SuccessfullyConnected = true;

        return entity;
    }

    /// <summary>
    /// Stores the given exception unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ConnectionAnswer CreateInvalid(Exception exception)
    {
        var entity = new ConnectionAnswer();
        entity.SuccessfullyConnected = false;
        entity.Exception = exception;

        return entity;
    }
}
