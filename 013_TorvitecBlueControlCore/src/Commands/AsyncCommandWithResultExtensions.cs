/*
 * Runs an async command that produces a value and hands that value back from a single awaited
 * call, rejecting a null command or parameter through Guard first.
 */
using System;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Commands
{
    public static class AsyncCommandWithResultExtensions
    {
        public static async Task<TResult> ExecuteForResultAsync<TParameter, TResult>(this IAsyncCommandWithResult<TParameter, TResult> command,
                                                                                     TParameter parameter)
        {
            Guard.NotNull(command, nameof(command));
            Guard.NotNull(parameter, nameof(parameter));

            await command.ExecuteAsync(parameter).ConfigureAwait(false);
            // Result is read only after ExecuteAsync has finished, so it holds what this run set.
            return command.Result;
        }
    }
}
