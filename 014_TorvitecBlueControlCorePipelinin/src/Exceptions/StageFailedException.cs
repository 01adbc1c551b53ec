/*
 * Exception naming the failed stage; ThrowOnFailure callbacks throw it, and ThrowOnCancel wraps it
 * in an OperationCanceledException.
 */
using System;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Pipelining.Exceptions
{
    public class StageFailedException : Exception
    {
        /// <summary>
        /// The message uses the stage's ToString, which Stage overrides to return its class name.
        /// </summary>
        public StageFailedException(IStage stage) : base($"Stage {stage} failed")
        {
            Guard.NotNull(stage, nameof(stage));

            Stage = stage;
        }

        public StageFailedException(IStage stage, Exception innerException) : base($"Stage {stage} failed",
            innerException)
        {
            Guard.NotNull(stage, nameof(stage));

            Stage = stage;
        }

        public IStage Stage { get; }
    }
}
