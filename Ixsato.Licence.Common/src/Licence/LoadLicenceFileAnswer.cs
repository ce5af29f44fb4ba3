/*
 * Result of loading a licence file, holding a success flag and the exception behind a failure.
 * Instances come from the two factories or are built straight from a RequestResult.
 */
using System;
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.Common.Licence;

public class LoadLicenceFileAnswer
{
    public bool SuccessfullyLoaded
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
    private LoadLicenceFileAnswer()
    {
    }

    /// <summary>
    /// Copies Success and Exception from the request result as they are, without any further check.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public LoadLicenceFileAnswer(RequestResult requestResult)
    {
        SuccessfullyLoaded = requestResult.Success;
        Exception = requestResult.Exception;
    }

    /// <summary>
    /// Exception is left null on success.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static LoadLicenceFileAnswer CreateValid()
    {
        var entity = new LoadLicenceFileAnswer();
        entity.SuccessfullyLoaded = true;

        return entity;
    }

    /// <summary>
    /// Stores the given exception unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static LoadLicenceFileAnswer CreateInvalid(Exception exception)
    {
        var entity = new LoadLicenceFileAnswer();
        entity.SuccessfullyLoaded = false;
        entity.Exception = exception;

        return entity;
    }
}
