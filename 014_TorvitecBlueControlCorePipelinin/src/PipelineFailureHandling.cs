namespace Torvitec.BlueControl.Core.Pipelining
{
    /// <summary>
    ///     Represents different handling types for failures during executing pipeline stages.
    /// </summary>
    public enum PipelineFailureHandling
    {
        /// <summary>
        ///     Stops the execution of the pipeline.
        /// </summary>
        Stop = 0,

        /// <summary>
        ///     Continues the execution of the pipeline.
        /// </summary>
        Continue
    }
}
