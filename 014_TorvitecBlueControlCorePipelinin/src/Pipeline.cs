using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Pipelining.Callbacks;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Logging;

namespace Torvitec.BlueControl.Core.Pipelining
{
    /// <summary>
    ///     Pipeline implementation which is responsible for executing all added <see cref="IStage" /> and track the execution
    ///     state.
    /// </summary>
    public class Pipeline : IPipeline
    {
        private readonly IMvxLog _logger;
        private readonly IEnumerable<StageCallback> _cancelCallbacks;
        private readonly IEnumerable<StageCallback> _failureCallbacks;
        private readonly IEnumerable<StageCallback> _successCallbacks;
        private readonly IStage[] _stages;
        private PipelineState _state;
        private IStage _currentStage;

        /// <summary>
        ///     Creates a new instance of a <see cref="Pipeline" />.
        /// </summary>
        /// <param name="stages">All stages which should be executed.</param>
        /// <param name="configuration">Configuration of the pipeline including its state of behavior.</param>
        /// <param name="logger">A logger instances to log each executed stage.</param>
        /// <param name="successCallbacks">Callbacks which should be executed when a stage has successfully been executed.</param>
        /// <param name="failureCallbacks">Callbacks which should be executed when a stage failed during execution.</param>
        /// <param name="cancelCallbacks">Callbacks which should be executed when a stage has been canceled.</param>
        /// <exception cref="ArgumentNullException">
        ///     If <paramref name="stages" />, <paramref name="configuration" />, or
        ///     <paramref name="logger" /> are <c>null</c>.
        /// </exception>
        public Pipeline(IEnumerable<IStage> stages, PipelineConfiguration configuration, IMvxLog logger,
            IEnumerable<StageCallback> successCallbacks = null,
            IEnumerable<StageCallback> failureCallbacks = null,
            IEnumerable<StageCallback> cancelCallbacks = null)
        {
            Guard.ItemsNotNull(stages, nameof(stages));
            Guard.NotNull(configuration, nameof(configuration));
            Guard.NotNull(logger, nameof(logger));

            _stages = stages.ToArray();

            Configuration = configuration;
            _logger = logger;

            _successCallbacks = successCallbacks ?? Enumerable.Empty<StageCallback>();
            _failureCallbacks = failureCallbacks ?? Enumerable.Empty<StageCallback>();
            _cancelCallbacks = cancelCallbacks ?? Enumerable.Empty<StageCallback>();
        }

        /// <inheritdoc />
        public PipelineConfiguration Configuration { get; }

        /// <inheritdoc />
        public Task<PipelineResult> RunAsync(CancellationToken cancellationToken = default(CancellationToken)) =>
            RunAsync(null, cancellationToken);

        /// <inheritdoc />
        public Task<PipelineResult> RunAsync<T>(T payload,
            CancellationToken cancellationToken = default(CancellationToken)) => RunAsync((object)payload, cancellationToken);

        private async Task<PipelineResult> RunAsync(object payload, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Cancelling the token forwards to TryCancelAsync; its task goes through
            // InterceptFailures rather than being awaited here.
            cancellationToken.Register(() => TryCancelAsync().InterceptFailures());

            // While a run or a cancel attempt is in progress, a second call returns a fresh
            // Failure and leaves the current run's state untouched.
            if (_state == PipelineState.Running || _state == PipelineState.Cancelling ||
                _state == PipelineState.TryCancelling)
            {
                return PipelineResult.Failure;
            }

            _state = PipelineState.Running;
            var pipelineResult = PipelineResult.Success;
            // NeedsExecute is read lazily as the loop reaches each stage, so a stage can depend on
            // what earlier stages did.
            var stagesToExecute = _stages.Where(s => s.NeedsExecute).GetEnumerator();

            try
            {
                while (stagesToExecute.MoveNext())
                {
                    var stage = stagesToExecute.Current;

                    // Check cancellation state
                    if (_state == PipelineState.Cancelling)
                    {
                        // Cancellation is only seen between stages: a stage already started runs
                        // to completion before this check stops the run.
                        _logger.Trace("Cancelling pipeline execution");
                        await OnCanceledAsync().ConfigureAwait(false);
                        return PipelineResult.Failure;
                    }

                    // Must be set before the stage runs so TryCancelAsync can forward the request
                    // to it.
                    _currentStage = stage;
                    _logger.Trace($"Executing stage {stage}");

                    var stopWatch = Stopwatch.StartNew();
                    
                    object exception = null;
                    var cancellationRequested = false;
                    
                    try
                    {
                        // ExecuteAsync the stage to proceed further to the next one
                        var stageResult = await ExecuteStageAsync(stage, payload).ConfigureAwait(false);

                        // A false result does not throw; it accumulates into the same result, so
                        // under Continue several stages can appear in FailedStages.
                        if (!stageResult)
                        {
                            // A stage failed because ExecuteAsync was false
                            pipelineResult.AddFailedStage(_currentStage);
                        }
                    }
                    catch (OperationCanceledException ex)
                    {
                        exception = ex;
                        
                        // A stage throwing OperationCanceledException always takes the cancel
                        // path, whatever FailureHandling says, and the result names only this
                        // stage.
                        cancellationRequested = true;
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }

                    if (cancellationRequested) 
                    {
                        _logger.Trace("Cancelling pipeline execution");
                        
                        await OnCanceledAsync().ConfigureAwait(false);
                
                        return PipelineResult.FromFailedStage(stage);
                    }

                    if (exception != null)
                    {
                        // An exception occurred
                        _logger.Warn($"Executing pipeline stage {stage} failed: {exception}");


                        // An exception replaces the accumulated result, so stages that earlier
                        // returned false drop out of FailedStages.
                        pipelineResult = PipelineResult.FromFailedStage(_currentStage);

                        // Failure callbacks get the exception; a callback that throws, such as one
                        // from ThrowOnFailure, propagates out of RunAsync.
                        await InvokeCallbacks(_currentStage, _failureCallbacks, (Exception)exception).ConfigureAwait(false);

                        // Depending on configuration, the pipeline should stop the execution or just continue
                        if (Configuration.FailureHandling == PipelineFailureHandling.Stop)
                        {
                            _logger.Trace("Stopping pipeline execution after failure");
                            // State is reset before rethrowing so the pipeline can be run again.
                            Shutdown();

                            // ReSharper disable once HeuristicUnreachableCode
                            if (exception is Exception casted)
                            {
                                // Rethrowing through ExceptionDispatchInfo keeps the stage's
                                // original stack trace.
                                ExceptionDispatchInfo.Capture(casted).Throw();
                            }

                            throw (Exception)exception;
                        }

                        _logger.Trace("Continuing pipeline execution after failure");
                    }
                    else
                    {
                        // Log execution stats
                        _logger.Trace($"Execution of pipeline stage {stage} took {stopWatch.Elapsed}");

                        // ExecuteAsync success callbacks if the execution state is still successful
                        if (pipelineResult)
                        {
                            // Once any stage has failed, the result stays failed, so every later
                            // successful stage fires failure callbacks instead of success
                            // callbacks.
                            await InvokeCallbacks(_currentStage, _successCallbacks).ConfigureAwait(false);
                        }
                        else
                        {
                            // Execute failure callbacks if the execution of the current stage failed
                            await InvokeCallbacks(_currentStage, _failureCallbacks).ConfigureAwait(false);

                            // We have to abort execution if the pipeline is configured to stop after failures
                            if (Configuration.FailureHandling == PipelineFailureHandling.Stop)
                            {
                                Shutdown();
                                return pipelineResult;
                            }
                        }
                    }
                }
            }
            catch
            {
                // A callback that throws, such as one from ThrowOnFailure or ThrowOnCancel, ends the
                // run here; the state is reset so the pipeline can be run again.
                Shutdown();
                throw;
            }
            finally
            {
                // Runs on every exit path, including the early returns and rethrows above.
                stagesToExecute.Dispose();
            }

            Shutdown();
            return pipelineResult;
        }

        /// <inheritdoc />
        public async Task<bool> TryCancelAsync()
        {
            // We can't cancel anything, because we're not performing right now
            if (_state == PipelineState.Idle || _currentStage == null)
            {
                // Nothing is running, so there is nothing left to cancel and the request counts as
                // met.
                return true;
            }

            // Do nothing if we're already in cancelling state
            if (_state == PipelineState.Cancelling || _state == PipelineState.TryCancelling)
            {
                return false;
            }

            // TryCancelling blocks both further cancel attempts and new runs while the stage
            // answers.
            _state = PipelineState.TryCancelling;

            // Try ExecuteAsync cancelling
            if (await _currentStage.TryCancelAsync().ConfigureAwait(false))
            {
                // The loop acts on Cancelling only before the next stage starts.
                if (_state == PipelineState.TryCancelling)
                {
                    _state = PipelineState.Cancelling;
                }

                return true;
            }

            // We failed at cancelling
            if (_state == PipelineState.TryCancelling)
            {
                _state = PipelineState.Running;
            }

            // The stage refused, so the run carries on as if no request was made.
            return false;
        }

        private static async Task<bool> ExecuteStageAsync(IStage stage, object payload)
        {
            // The payload path needs a non-null payload and a stage that accepts it; otherwise the
            // parameterless overload runs, which for Stage<T> means default(T).
            if (payload != null && stage is IExecuteWithPayload stageWithPayload &&
                stageWithPayload.CanExecute(payload))
            {
                return await stageWithPayload.ExecuteAsync(payload).ConfigureAwait(false);
            }
            
            return await stage.ExecuteAsync().ConfigureAwait(false);
        }
        
        private static async Task InvokeCallbacks(IStage stage,
            IEnumerable<StageCallback> callbacks, Exception ex = null)
        {
            Guard.NotNull(stage, nameof(stage));
            Guard.NotNull(callbacks, nameof(callbacks));

            // Callbacks run one after another in registration order; one that throws stops the
            // rest.
            foreach (var callback in callbacks)
            {
                await callback.InvokeAsync(stage, ex).ConfigureAwait(false);
            }
        }

        private void Shutdown()
        {
            _currentStage = null;
            _state = PipelineState.Idle;
        }

        private async Task OnCanceledAsync()
        {
            // Cancel callbacks must run before Shutdown clears the current stage, since
            // InvokeCallbacks rejects a null stage.
            await InvokeCallbacks(_currentStage, _cancelCallbacks).ConfigureAwait(false);

            Shutdown();
        }
    }
}
