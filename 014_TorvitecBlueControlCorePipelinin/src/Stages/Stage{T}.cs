/*
 * Typed stage base: the pipeline's object overloads test the payload and cast it to T, and the
 * parameterless ExecuteAsync passes default(T).
 */
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Pipelining.Stages
{
    public abstract class Stage<T> : Stage, IExecuteWithPayload<T>
    {
        public override Task<bool> ExecuteAsync() => ExecuteAsync(default(T));

        public abstract Task<bool> ExecuteAsync(T payload);

        /// <summary>
        /// A null or wrongly typed payload returns false, so Pipeline falls back to ExecuteAsync().
        /// </summary>
        public bool CanExecute(object payload) 
            => payload is T concrete && CanExecute(concrete);
        
        public Task<bool> ExecuteAsync(object payload) => ExecuteAsync((T)payload);
        
        public virtual bool CanExecute(T payload) => true;
    }
}
