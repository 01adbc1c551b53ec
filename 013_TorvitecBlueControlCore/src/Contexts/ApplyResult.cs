/*
 * Represents the outcome of an apply step as a success flag, an exception or a pipeline result
 * with its failed stages. Implicit conversions to and from bool let callers test it in conditions
 * or return plain true or false.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Pipelining;
using Torvitec.Core.Linq;
using System;

namespace Torvitec.BlueControl.Core.Contexts
{
    public class ApplyResult
    {
        /// <summary>
        /// Each access builds a new instance, so compare results with Equals rather than by
        /// reference.
        /// </summary>
        public static ApplyResult Success => new ApplyResult(true);
        public static ApplyResult Failure => new ApplyResult(false);
        public static ApplyResult FromException(Exception exception) => new ApplyResult(exception);
        public static ApplyResult FromPipelineResult(PipelineResult pipelineResult) => new ApplyResult(pipelineResult);

        public bool Successful { get; }
        public bool Failed { get; }
        public Exception Exception { get; }
        private IEnumerable<IStage> FailedStages { get; }

        public static implicit operator bool(ApplyResult result) => result.Successful;
        public static implicit operator ApplyResult(bool result) => new ApplyResult(result);

        private ApplyResult(bool success)
        {
            Successful = success;
            Failed = !success;
        }

        /// <summary>
        /// Successful keeps its default of false, so a result built from an exception is always
        /// failed.
        /// </summary>
        private ApplyResult(Exception exception)
        {
            Failed = true;
            Exception = exception;
        }

        private ApplyResult(PipelineResult pipelineResult)
        {
            Successful = pipelineResult.Successful;
            Failed = pipelineResult.Failed;
            FailedStages = pipelineResult.FailedStages;
        }

        /// <summary>
        /// Results built from a bool or an exception have no stage list, and the IsNullOrEmpty
        /// check makes them return false here.
        /// </summary>
        public bool StageFailed<T>() where T : IStage => !FailedStages.IsNullOrEmpty() && FailedStages.Any(s => s is T);

        /// <summary>
        /// Only Successful takes part in equality and hashing, so two failures with different
        /// exceptions compare equal.
        /// </summary>
        protected bool Equals(ApplyResult other)
        {
            return Successful == other.Successful;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ApplyResult) obj);
        }

        public override int GetHashCode()
        {
            return Successful.GetHashCode();
        }
    }
}
