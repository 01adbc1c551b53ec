/*
 * Tests the stage pipeline. Stages are added by type and built through an IoC container, then run
 * in order on an optional payload. A stage whose NeedsExecute is false is skipped, and each
 * finished stage is reported to its success or failure callbacks. Under
 * PipelineFailureHandling.Continue a thrown stage is recorded and later stages still run. Without
 * a configuration, a throwing stage ends the run with its exception, and a stage returning false
 * ends it unsuccessfully. ThrowOnFailure turns a failed run into StageFailedException, and a built
 * pipeline can be run again after any failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using Torvitec.BlueControl.Core.Pipelining;
using Torvitec.BlueControl.Core.Pipelining.Exceptions;
using Torvitec.BlueControl.Core.Pipelining.Stages;

namespace Pipelining.Tests
{
    public class PipelineTests
    {
        /// <summary>
        /// Adds its constructor text to the payload, so the list shows which stages ran and in what
        /// order.
        /// </summary>
        private sealed class AppendStage : Stage<List<string>>
        {
            private readonly string _text;
            public AppendStage(string text) { _text = text; }
            public override bool NeedsExecute => true;
            public override Task<bool> ExecuteAsync(List<string> payload)
            {
                payload.Add(_text);
                return Task.FromResult(true);
            }
        }

        /// <summary>
        /// Throws if ever run, so the test fails if the pipeline ignores NeedsExecute.
        /// </summary>
        private sealed class SkippedStage : Stage
        {
            public override bool NeedsExecute => false;
            public override Task<bool> ExecuteAsync() => throw new InvalidOperationException("skipped stage ran");
        }

        private sealed class ThrowingStage : Stage
        {
            public override bool NeedsExecute => true;
            public override Task<bool> ExecuteAsync() => throw new InvalidOperationException("broken");
        }

        /// <summary>
        /// Fails by returning false instead of throwing.
        /// </summary>
        private sealed class RefusingStage : Stage
        {
            public override bool NeedsExecute => true;
            public override Task<bool> ExecuteAsync() => Task.FromResult(false);
        }

        /// <summary>
        /// Each builder gets a child container of the MvvmCross IoC provider, which it uses to
        /// construct stages with the given arguments.
        /// </summary>
        private static PipelineBuilder NewBuilder()
        {
            var container = MvxIoCProvider.Initialize().CreateChildContainer();
            return new PipelineBuilder(container, new StageConstructionService());
        }

        [Fact]
        public async Task Run_ConstructsStagesWithArguments_AndRunsThemInOrderOnThePayload()
        {
            var payload = new List<string>();
            var succeeded = new List<AppendStage>();

            // "first" and "second" go to the AppendStage constructors; the skipped stage between
            // them must neither run nor disturb the order.
            var result = await NewBuilder()
                .Add<AppendStage>("first")
                .Add<SkippedStage>()
                .Add<AppendStage>("second")
                .RegisterForSuccess<AppendStage>(stage => succeeded.Add(stage))
                .Build()
                .RunAsync(payload);

            Assert.True(result.Successful);
            Assert.Equal(new[] { "first", "second" }, payload);
            // Two, because the callback fires once per AppendStage that succeeded, and the skipped
            // stage is not counted.
            Assert.Equal(2, succeeded.Count);
        }

        [Fact]
        public async Task ThrowingStage_UnderContinue_GoesToFailureCallbacks_AndTheRunGoesOn()
        {
            var payload = new List<string>();
            Exception reported = null;

            var result = await NewBuilder()
                .UseConfiguration(new PipelineConfiguration(PipelineFailureHandling.Continue))
                .Add<ThrowingStage>()
                .Add<AppendStage>("after")
                .RegisterForFailure<ThrowingStage>((stage, exception) => reported = exception)
                .Build()
                .RunAsync(payload);

            Assert.False(result.Successful);
            Assert.IsType<ThrowingStage>(Assert.Single(result.FailedStages));
            Assert.Equal("broken", Assert.IsType<InvalidOperationException>(reported).Message);
            // The stage after the throwing one still ran, so the payload holds only its text.
            Assert.Equal(new[] { "after" }, payload);
        }

        [Fact]
        public async Task FailingStage_UnderStop_EndsTheRun_AndThePipelineCanRunAgain()
        {
            var payload = new List<string>();
            var throwing = NewBuilder().Add<ThrowingStage>().Add<AppendStage>("never").Build();

            // Running twice shows that a failed run leaves the pipeline usable and rethrows the
            // stage's own exception each time.
            await Assert.ThrowsAsync<InvalidOperationException>(() => throwing.RunAsync(payload));
            await Assert.ThrowsAsync<InvalidOperationException>(() => throwing.RunAsync(payload));
            Assert.Empty(payload);

            // A false result under the default handling ends the run without an exception, so the
            // second stage never adds its text.
            var refused = await NewBuilder().Add<RefusingStage>().Add<AppendStage>("never").Build().RunAsync(payload);
            Assert.False(refused.Successful);
            Assert.IsType<RefusingStage>(Assert.Single(refused.FailedStages));
            Assert.Empty(payload);
        }

        [Fact]
        public async Task ThrowOnFailure_RethrowsOnEveryRun_AndThePipelineCanRunAgain()
        {
            var pipeline = NewBuilder()
                .UseConfiguration(new PipelineConfiguration(PipelineFailureHandling.Continue))
                .Add<ThrowingStage>()
                .ThrowOnFailure()
                .Build();

            // Under Continue the run itself would finish; ThrowOnFailure still raises
            // StageFailedException, and does so again on the second run.
            await Assert.ThrowsAsync<StageFailedException>(() => pipeline.RunAsync());
            await Assert.ThrowsAsync<StageFailedException>(() => pipeline.RunAsync());
        }

        [Fact]
        public void Add_WithAConstructorArgumentNobodyCanGive_Throws()
        {
            // Arguments are matched when Add is called: AppendStage takes a string, so an int
            // matches no constructor and the container throws before Build.
            Assert.Throws<MvxIoCResolveException>(() => NewBuilder().Add<AppendStage>(42));
        }
    }
}
