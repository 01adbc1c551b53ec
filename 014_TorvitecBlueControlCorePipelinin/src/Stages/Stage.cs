using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Pipelining.Stages
{
    /// <summary>
    ///     Represents basic stage functionality.
    /// </summary>
    public abstract class Stage : IStage
    {
        /// <summary>
        ///     Returns <c>true</c> if this stage must be executed, <c>false</c> otherwise.
        /// </summary>
        public abstract bool NeedsExecute { get; }

        /// <summary>
        /// Performs the execution.
        /// </summary>
        /// <returns>Returns <c>true</c> if execution has been successful, <c>false</c> otherwise.</returns>
        public abstract Task<bool> ExecuteAsync();

        /// <summary>
        ///     Tries to cancel execution of the command.
        /// </summary>
        /// <remarks>By default, we don't support cancellation.</remarks>
        /// <returns>Returns <c>false</c> if cancellation is not supported or failed, <c>true</c> otherwise.</returns>
        public virtual Task<bool> TryCancelAsync() => Task.FromResult(false);

        /// <summary>
        /// Returns the class name.
        /// </summary>
        /// <returns>The class name.</returns>
        public override string ToString() => GetType().Name;
    }
}
