/*
 * Result of an account creation, holding a success flag and the exception behind a failure. The
 * constructor and setters are private, so instances come only from CreateValid or CreateInvalid.
 */
using System;
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.Common.Licence;

public class CreateAccountAnswer
{
    public bool SuccessfullyCreateAccount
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
    private CreateAccountAnswer()
    {
    }

    /// <summary>
    /// Exception stays null, so check SuccessfullyCreateAccount first.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static CreateAccountAnswer CreateValid()
    {
        var entity = new CreateAccountAnswer();
        entity.SuccessfullyCreateAccount = true;

        return entity;
    }

    /// <summary>
    /// Stores the given exception unchanged, without a null check.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static CreateAccountAnswer CreateInvalid(Exception exception)
    {
        var entity = new CreateAccountAnswer();
        entity.SuccessfullyCreateAccount = false;
        entity.Exception = exception;

        return entity;
    }
}
