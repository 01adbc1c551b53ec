namespace Torvitec.BlueControl.Core.Pipelining
{
    /// <summary>
    ///     Represents the pipeline configuration including its state of behavior (e.g. how to handle failed stages).
    /// </summary>
    public class PipelineConfiguration
    {
        /// <summary>
        /// Creates a new instance of a <see cref="PipelineConfiguration"/> with defauls.
        /// </summary>
        /// <returns>The configuration instance.</returns>
        public static PipelineConfiguration NewWithDefaults() => new PipelineConfiguration(PipelineFailureHandling.Stop)
        {
            FailureHandling = PipelineFailureHandling.Stop
        };

        /// <summary>
        /// Creates a new instance of a <see cref="PipelineConfiguration"/>.
        /// </summary>
        /// <param name="failureHandling">Strategy if any stage internally fails.</param>
        public PipelineConfiguration(PipelineFailureHandling failureHandling = PipelineFailureHandling.Stop)
        {
            // Stop is both the default argument and the enum's zero value, so a configuration left
            // unset stops at the first failure.
            FailureHandling = failureHandling;
        }

        /// <summary>
        /// Strategy if any stage internally fails.
        /// </summary>
        public PipelineFailureHandling FailureHandling { get; set; }
    }
}
