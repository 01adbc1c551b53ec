/*
 * Pipeline calls the object overloads and runs ExecuteAsync(payload) only for a non-null payload
 * that CanExecute accepts; otherwise it runs the parameterless ExecuteAsync.
 */
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Pipelining
{
    public interface IExecuteWithPayload<in T> : IExecuteWithPayload
    {
        bool CanExecute(T payload);
        Task<bool> ExecuteAsync(T payload);
    }

    public interface IExecuteWithPayload
    {
        bool CanExecute(object payload);
        Task<bool> ExecuteAsync(object payload);
    }
}
