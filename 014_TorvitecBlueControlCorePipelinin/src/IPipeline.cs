using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Pipelining
{
    /// <summary>
    ///     Represents a pipeline which executes a list of consecutive <see cref="IStage" />s.
    /// </summary>
    public interface IPipeline
    {
        /// <summary>
        ///     The pipeline configuration.
        /// </summary>
        PipelineConfiguration Configuration { get; }

        /// <summary>
        ///     Performs execution of the pipeline.
        /// </summary>
        /// <param name="cancellationToken">Handles cancellation of the pipeline.</param>
        /// <remarks>If the execution still running, subsequent executions will return <see cref="PipelineResult.Failure" />.</remarks>
        /// <returns>
        ///     Result indicating whether the execution was successful or not via <see cref="PipelineResult.Successful" />.
        ///     If not successful, the failed stage can be retrived via <see cref="PipelineResult.FailedStages" />.
        /// </returns>
        Task<PipelineResult> RunAsync(CancellationToken cancellationToken = default(CancellationToken));


        /// <summary>
        ///     Performs execution of the pipeline which each stage receiving the same payload object.
        /// </summary>
        /// <param name="payload">The payload object forwarded to each stage.</param>
        /// <param name="cancellationToken">Handles cancellation of the pipeline.</param>
        /// <typeparam name="T">The payload type.</typeparam>
        /// <remarks>If the execution still running, subsequent executions will return <see cref="PipelineResult.Failure" />.</remarks>
        /// <returns>
        ///     Result indicating whether the execution was successful or not via <see cref="PipelineResult.Successful" />.
        ///     If not successful, the failed stage can be retrived via <see cref="PipelineResult.FailedStages" />.
        /// </returns>
        Task<PipelineResult> RunAsync<T>(T payload, CancellationToken cancellationToken = default(CancellationToken));
        
        /// <summary>
        ///     Tries to cancel execution of the pipeline.
        /// </summary>
        /// <remarks>
        ///     Delegates the cancel request to any currently execution stage and awaits its response. If a stage doesn't support
        ///     cancelling, cancellation returns <c>false</c> immediately.
        /// </remarks>
        /// <returns>A task to await until cancellation has tried. Returns <c>true</c> on success, <c>false</c> otherwise.</returns>
        Task<bool> TryCancelAsync();
    }
}
