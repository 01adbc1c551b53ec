using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Pipelining
{
    /// <summary>
    ///     Represents a single stage of a <see cref="IPipeline" />.
    /// </summary>
    public interface IStage
    {
        /// <summary>
        ///     Returns <c>true</c> if this stage must be executed, <c>false</c> otherwise.
        /// </summary>
        bool NeedsExecute { get; }

        /// <summary>
        ///     Performs the execution.
        /// </summary>
        /// <returns>returns <c>true</c> if execution has been successful, <c>false</c> otherwise.</returns>
        Task<bool> ExecuteAsync();

        /// <summary>
        ///     Tries to cancel execution of the command.
        /// </summary>
        /// <returns>Returns <c>false</c> if cancellation is not supported or failed, <c>true</c> otherwise.</returns>
        Task<bool> TryCancelAsync();
    }
}
