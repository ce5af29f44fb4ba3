/*
 * Carries the outcome of borrowing a shared licence: a success flag and, on failure, the exception
 * behind it. The setters are private and the constructor internal, so code outside the assembly
 * gets instances only from the two factories.
 */
using System;
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.Common.Licence;

public class BorrowSharedLicenceAnswer
{
    public bool SuccessfullyBorrow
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
    internal BorrowSharedLicenceAnswer()
    {
    }

    /// <summary>
    /// Exception is left null on success.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static BorrowSharedLicenceAnswer CreateValid()
    {
        var entity = new BorrowSharedLicenceAnswer();
        entity.SuccessfullyBorrow = true;

        return entity;
    }

    /// <summary>
    /// The exception is stored as given; it is not checked for null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static BorrowSharedLicenceAnswer CreateInvalid(Exception exception)
    {
        var entity = new BorrowSharedLicenceAnswer();
        entity.SuccessfullyBorrow = false;
        entity.Exception = exception;

        return entity;
    }
}
