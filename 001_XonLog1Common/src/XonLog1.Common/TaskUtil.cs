/*
 * Blocks the caller until an async delegate finishes, running it in a Nito.AsyncEx single-threaded
 * context so continuations return to this thread. Exceptions propagate to the caller.
 */
using System;
using System.Threading.Tasks;

using Nito.AsyncEx;

namespace Lanvalor.SS2_Win.Common
{
    public static class TaskUtil
    {
        public static void AwaitTaskSynchronously(Func<Task> task)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));

            AsyncContext.Run(task);
        }

        public static T AwaitTaskSynchronously<T>(Func<Task<T>> task)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));

            return AsyncContext.Run(task);
        }
    }
}
