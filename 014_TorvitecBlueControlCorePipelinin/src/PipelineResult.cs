using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Pipelining
{
    /// <summary>
    ///     Represents the result of a pipeline execution.
    /// </summary>
    public class PipelineResult
    {
        /// <summary>
        /// Returns a new instance of a <see cref="PipelineResult"/> with <see cref="PipelineResult.Successful"/> set to <c>true</c>.
        /// </summary>
        public static PipelineResult Success => new PipelineResult(true);

        /// <summary>
        /// Returns a new instance of a <see cref="PipelineResult"/> with <see cref="PipelineResult.Successful"/> set to <c>false</c>.
        /// </summary>
        public static PipelineResult Failure => new PipelineResult(false);

        /// <summary>
        /// Returns a new instance of a <see cref="PipelineResult"/> with <paramref name="stage"/> added to <see cref="FailedStages"/>.
        /// </summary>
        /// <param name="stage">The stage which failed.</param>
        /// <returns>The result instance.</returns>
        public static PipelineResult FromFailedStage(IStage stage) => new PipelineResult(stage);

        /// <summary>
        ///     Creates a new instance of a <see cref="PipelineResult" />.
        /// </summary>
        /// <param name="success"><c>true</c> indicates success, <c>false</c> failure.</param>
        private PipelineResult(bool success)
        {
            // Successful and Failed are kept as opposites; Success and Failure build a new
            // instance on each access, so AddFailedStage never leaks between results.
            Successful = success;
            Failed = !success;
        }

        /// <summary>
        ///     Creates a new instance of a <see cref="PipelineResult" />.
        /// </summary>
        /// <param name="failedStage">The stage which failed during pipeline execution.</param>
        private PipelineResult(IStage failedStage)
        {
            // Successful keeps its default of false, and FailedStages holds exactly this one
            // stage.
            Failed = true;
            FailedStages = new List<IStage>
            {
                failedStage
            };
        }

        /// <summary>
        ///     Returns <c>true</c> if the pipeline succeeded.
        /// </summary>
        public bool Successful { get; private set; }

        /// <summary>
        ///     Returns <c>true</c> if the pipeline failed.
        /// </summary>
        public bool Failed { get; private set; }

        /// <summary>
        ///     If <see cref="Failed" /> is set, represents a list of all failed stages.
        /// </summary>
        public IList<IStage> FailedStages { get; private set; }

        /// <summary>
        /// Adds the specified stage to the list of failed stages.
        /// </summary>
        /// <param name="stage"></param>
        public void AddFailedStage(IStage stage)
        {
            // FailedStages stays null for results that never failed, so readers must check Failed
            // first.
            if (FailedStages == null)
            {
                FailedStages = new List<IStage>();
            }

            Successful = false;
            Failed = true;

            FailedStages.Add(stage);
        }

        /// <summary>
        /// Equality looks only at Successful, so two failures naming different stages compare
        /// equal.
        /// </summary>
        protected bool Equals(PipelineResult other) => Successful == other.Successful;

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;

            return Equals((PipelineResult) obj);
        }

        /// <summary>
        /// Matches Equals by hashing only Successful.
        /// </summary>
        public override int GetHashCode() => Successful.GetHashCode();

        /// <summary>
        /// Evaluates of the <see cref="Successful"/> property is <c>true</c>.
        /// </summary>
        /// <param name="result">The result instance to evaluate.</param>
        public static implicit operator bool (PipelineResult result) => result.Successful;
    }
}
