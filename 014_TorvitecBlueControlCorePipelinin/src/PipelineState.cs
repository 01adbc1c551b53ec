namespace Torvitec.BlueControl.Core.Pipelining
{
    /// <summary>
    ///     Represents the execution state of a pipeline.
    /// </summary>
    public enum PipelineState
    {
        /// <summary>
        ///     Nothing to do. Pipeline hasn't been executed so far or is finished.
        /// </summary>
        Idle = 0,

        /// <summary>
        ///     The pipeline is running.
        /// </summary>
        Running,

        /// <summary>
        ///     The pipeline should be cancelled but is waiting for the current executing stage to respond.
        /// </summary>
        TryCancelling,

        /// <summary>
        ///     The pipeline is execution is cancelling.
        /// </summary>
        Cancelling
    }
}
