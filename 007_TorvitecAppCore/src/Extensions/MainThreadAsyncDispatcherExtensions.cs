using System;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace Torvitec.App.Core.Extensions
{
    public static class MainThreadAsyncDispatcherExtensions
    {
        /// <summary>
        /// Runs the work on the main thread and hands back its outcome; its exceptions reach the caller.
        /// </summary>
        public static async Task<bool> ExecuteBoolOnMainThreadAsync(this IMvxMainThreadAsyncDispatcher dispatcher, Func<Task<bool>> action)
        {
            var result = false;
            await dispatcher.ExecuteOnMainThreadAsync(async () => result = await action().ConfigureAwait(false), false).ConfigureAwait(false);
            return result;
        }
    }
}
