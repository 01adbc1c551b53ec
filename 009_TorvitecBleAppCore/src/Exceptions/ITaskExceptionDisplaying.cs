/*
 * Takes a task factory rather than a task, so the implementer decides when the work starts and
 * handles the exceptions it raises.
 */
using System;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Exceptions
{
    public interface ITaskExceptionDisplaying
    {
        Task HandleExceptionsAsync(Func<Task> taskGenerator);
    }
}
