/*
 * Helpers that block the calling thread until a task finishes. WaitCompleted returns the same task
 * so that .Result can be chained after it, and WaitSynchronously starts a task-returning delegate
 * and waits on it that way.
 */
namespace Ixsato.Licence.ClientServices.REST.Common.Extensions
{
    using System;
    using System.Threading.Tasks;

    public static class TaskExtension
    {
        public static Task<T> WaitCompleted<T>(this Task<T> task)
        {
            // Wait rethrows a faulted or cancelled task's error wrapped in an AggregateException.
            task.Wait();
            return task;
        }

        public static Task WaitCompleted(this Task task)
        {
            task.Wait();
            return task;
        }

        public static T WaitSynchronously<T>(Func<Task<T>> request)
        {
            return request()
                .WaitCompleted()
                .Result;
        }

        public static void WaitSynchronously(Func<Task> request)
        {
            request().WaitCompleted();
        }
    }
}
