/*
 * Blocks on async work by starting it on the thread pool through one shared factory, so awaits
 * inside the work never need the caller's synchronization context to resume.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeTo.Core.Helpers
{
    public static class AsyncHelper
    {
        private static readonly TaskFactory taskFactory = new TaskFactory(
            CancellationToken.None,
            TaskCreationOptions.None,
            TaskContinuationOptions.None,
            TaskScheduler.Default);

        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            // Unwrap turns the started Task<Task<TResult>> into the inner task, and
            // GetAwaiter().GetResult() rethrows its exception directly instead of wrapping it in
            // an AggregateException.
            return taskFactory
                .StartNew(func)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }

        public static void RunSync(Func<Task> func)
        {
            taskFactory
                .StartNew(func)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }
    }
}
