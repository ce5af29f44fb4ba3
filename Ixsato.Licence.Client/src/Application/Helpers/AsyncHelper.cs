namespace Ixsato.Licence.Client.Application.Helpers;

/// <summary>
/// Runs asynchronous work from synchronous code, such as a licence check that must answer at once.
/// </summary>
public static class AsyncHelper
{
    /// <summary>
    /// Runs the work on the thread pool and blocks until it ends or the time is up. An exception of
    /// the work is rethrown as it is.
    /// </summary>
    /// <exception cref="TimeoutException">The work did not end within <paramref name="timeout"/>.</exception>
    public static T RunSync<T>(Func<Task<T>> func, TimeSpan timeout)
    {
        var task = Task.Run(func);
        if (Task.WaitAny([task], timeout) < 0)
        {
            throw new TimeoutException($"The operation did not end within {timeout}.");
        }

        return task.GetAwaiter().GetResult();
    }
}
