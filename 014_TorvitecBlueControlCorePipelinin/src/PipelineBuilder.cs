using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torvitec.App.Core.Logging;
using Torvitec.BlueControl.Core.Pipelining.Callbacks;
using Torvitec.BlueControl.Core.Pipelining.Exceptions;
using Torvitec.Core;
using Torvitec.Core.Linq;
using MvvmCross.IoC;
using MvvmCross.Logging;
using Exception = System.Exception;

namespace Torvitec.BlueControl.Core.Pipelining
{
    /// <summary>
    /// Provides a builder pattern to create an <see cref="IPipeline"/>.
    /// </summary>
    public class PipelineBuilder
    {
        private readonly IMvxIoCProvider _iocProvider;
        private readonly IStageConstructionService _constructor;
        /// <summary>
        /// Left null unless UseLogger is called; Build then substitutes a NullLog.
        /// </summary>
        private IMvxLog _logger;
        private readonly List<StageCallback> _onSuccessCallbacks = new List<StageCallback>();
        private readonly List<StageCallback> _onFailureCallbacks = new List<StageCallback>();
        private readonly List<StageCallback> _onCancelCallbacks = new List<StageCallback>();
        private readonly List<IStage> _stages = new List<IStage>();

        /// <summary>
        /// Creates a new instance of a <see cref="PipelineBuilder"/>.
        /// </summary>
        /// <param name="iocProvider">The IoC provider used to build all added stages.</param>
        /// <param name="constructionService">The implementation which constructs all stages using <see cref="iocProvider"/>.</param>
        public PipelineBuilder(IMvxIoCProvider iocProvider, IStageConstructionService constructionService)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(constructionService, nameof(constructionService));
            
            _iocProvider = iocProvider;
            _constructor = constructionService;
        }

        /// <summary>
        /// The <see cref="PipelineConfiguration"/> used when constructing the pipeline.
        /// </summary>
        public PipelineConfiguration Configuration { get; set; }

        /// <summary>
        /// Set a specific <see cref="PipelineConfiguration"/> for the pipeline.
        /// </summary>
        /// <param name="configuration">The configuration to use.</param>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder UseConfiguration(PipelineConfiguration configuration)
        {
            // Null is allowed; Build falls back to NewWithDefaults, which stops on failure.
            Configuration = configuration;

            return this;
        }

        /// <summary>
        /// Adds a <see cref="IStage"/> to the pipeline.
        /// </summary>
        /// <param name="stage">The stage instance to add.</param>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder Add(IStage stage)
        {
            Guard.NotNull(stage, nameof(stage));

            _stages.Add(stage);

            return this;
        }

        /// <summary>
        /// Constructs and adds a <see cref="IStage"/> to the pipeline.
        /// </summary>
        /// <typeparam name="TStage">The stage type to construct.</typeparam>
        /// <param name="arguments">Optional dependency arguments.</param>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder Add<TStage>(params object[] arguments) where TStage : class, IStage
        {
            // Null entries in arguments are dropped by the construction service before matching.
            var stage = _constructor.Construct<TStage>(_iocProvider, arguments);

            // Stages run in the order they were added.
            return Add(stage);
        }

        /// <summary>
        /// Constructs a pipeline instance using all added stages.
        /// </summary>
        /// <returns>The pipeline instance.</returns>
        public IPipeline Build() =>
            new Pipeline(
                _stages,
                Configuration ?? PipelineConfiguration.NewWithDefaults(),
                _logger ?? new NullLog(),
                _onSuccessCallbacks,
                _onFailureCallbacks,
                _onCancelCallbacks
            );

        /// <summary>
        ///     Registers a callback which should be executed when a stage of type <see cref="T" /> is
        ///     successfully executed.
        /// </summary>
        /// <typeparam name="T">The type of the stage which invokes the callback.</typeparam>
        /// <param name="onSuccess">The callback which should be executed when a stage of type <see cref="T" /> is successful.</param>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder RegisterForSuccess<T>(Action<T> onSuccess) where T : class, IStage =>
            RegisterForSuccess(WrapCallback(onSuccess));

        /// <summary>
        ///     Registers an async callback which should be executed when a stage of type <see cref="T" /> is
        ///     successfully executed.
        /// </summary>
        /// <typeparam name="T">The type of the stage which invokes the callback.</typeparam>
        /// <param name="onSuccess">The callback which should be executed when a stage of type <see cref="T" /> is successful.</param>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder RegisterForSuccess<T>(Func<T, Task> onSuccess) where T : class, IStage
        {
            // The callback lists are handed to the pipeline by reference, so callbacks registered
            // after Build still reach that pipeline, while stages added later do not, because the
            // pipeline copies them.
            _onSuccessCallbacks.Add(new StageCallback<T>(onSuccess));

            return this;
        }

        /// <summary>
        ///     Registers a callback which should be executed when a stage of type <see cref="T" /> failed to execute.
        /// </summary>
        /// <typeparam name="T">The type of the stage which invokes the callback.</typeparam>
        /// <param name="onFailure">The callback which should be executed when a stage of type <see cref="T" /> failed.</param>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder RegisterForFailure<T>(Action<T> onFailure) where T : class, IStage =>
            RegisterForFailure(WrapCallback(onFailure));

        /// <summary>
        ///     Registers an async callback which should be executed when a stage of type <see cref="T" /> failed to execute.
        /// </summary>
        /// <typeparam name="T">The type of the stage which invokes the callback.</typeparam>
        /// <param name="onFailure">The callback which should be executed when a stage of type <see cref="T" /> failed.</param>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder RegisterForFailure<T>(Func<T, Task> onFailure) where T : class, IStage
        {
            // Only stages assignable to T trigger this callback; it receives no exception.
            _onFailureCallbacks.Add(new StageCallback<T>(onFailure));

            return this;
        }

        /// <summary>
        ///     Registers a callback which should be executed when a stage of type <see cref="T" /> failed to execute.
        /// </summary>
        /// <typeparam name="T">The type of the stage which invokes the callback.</typeparam>
        /// <param name="onFailure">The callback which should be executed when a stage of type <see cref="T" /> failed.</param>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder RegisterForFailure<T>(Action<T, Exception> onFailure) where T : class, IStage =>
            RegisterForFailure(WrapCallback(onFailure));

        /// <summary>
        ///     Registers an async callback which should be executed when a stage of type <see cref="T" /> failed to execute.
        /// </summary>
        /// <typeparam name="T">The type of the stage which invokes the callback.</typeparam>
        /// <param name="onFailure">The callback which should be executed when a stage of type <see cref="T" /> failed.</param>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder RegisterForFailure<T>(Func<T, Exception, Task> onFailure) where T : class, IStage
        {
            // The exception argument is null when the stage returned false instead of throwing.
            _onFailureCallbacks.Add(new StageCallback<T>(onFailure));

            return this;
        }

        /// <summary>
        ///     Registers a callback which should be executed when a <see cref="IStage" /> failed to execute.
        /// </summary>
        /// <remarks>
        ///     This will re-throw an exception if a <see cref="IStage" /> fails. This disables
        ///     <see cref="PipelineConfiguration.FailureHandling" />. This is equivalent to:
        ///     <code>RegisterForFailure(stage => throw new StageFailedException(stage));</code>
        /// </remarks>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder ThrowOnFailure() => ThrowOnFailure<IStage>();

        /// <summary>
        ///     Registers a callback which should be executed when a stage of type <see cref="T" /> failed to execute.
        /// </summary>
        /// <remarks>
        ///     This will re-throw an exception if a stage of type <see cref="T" /> fails. This disables
        ///     <see cref="PipelineConfiguration.FailureHandling" />. This is equivalent to:
        ///     <code>RegisterForFailure&lt;T&gt;(stage => throw new StageFailedException(stage));</code>
        /// </remarks>
        /// <typeparam name="T">The type of the stage which invokes the callback.</typeparam>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder ThrowOnFailure<T>() where T : class, IStage
        {
            // Throwing from a failure callback escapes RunAsync regardless of FailureHandling; for
            // a false-returning stage the inner exception is null.
            RegisterForFailure<T>((stage, exception) => throw new StageFailedException(stage, exception));

            return this;
        }

        /// <summary>
        ///     Registers a callback which should be executed when a stage of type <see cref="T" /> was canceled.
        /// </summary>
        /// <typeparam name="T">The type of the stage which invokes the callback.</typeparam>
        /// <param name="onCancel">The callback which should be executed when a stage of type <see cref="T" />  was canceled.</param>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder RegisterForCancel<T>(Action<T> onCancel) where T : class, IStage =>
            RegisterForCancel(WrapCallback(onCancel));

        /// <summary>
        ///     Registers an async callback which should be executed when a stage of type <see cref="T" /> was canceled.
        /// </summary>
        /// <typeparam name="T">The type of the stage which invokes the callback.</typeparam>
        /// <param name="onCancel">The callback which should be executed when a stage of type <see cref="T" />  was canceled.</param>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder RegisterForCancel<T>(Func<T, Task> onCancel) where T : class, IStage
        {
            // Runs when a stage throws OperationCanceledException or the run is stopped between
            // stages after a successful TryCancelAsync.
            _onCancelCallbacks.Add(new StageCallback<T>(onCancel));

            return this;
        }

        /// <summary>
        ///     Registers a callback which should be executed when any stage of the <see cref="IPipeline" /> was canceled.
        /// </summary>
        /// <param name="onCancel">The callback which should be executed when any <see cref="IStage" /> was canceled.</param>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder RegisterForCancel(Action<IStage> onCancel) => RegisterForCancel<IStage>(onCancel);

        /// <summary>
        ///     Registers an async callback which should be executed when any stage of the <see cref="IPipeline" /> was
        ///     canceled.
        /// </summary>
        /// <param name="onCancel">The callback which should be executed when any <see cref="IStage" /> was canceled.</param>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder RegisterForCancel(Func<IStage, Task> onCancel) =>
            RegisterForCancel<IStage>(onCancel);

        /// <summary>
        ///     Registers a callback which should be executed when any stage of the <see cref="IPipeline" /> was canceled.
        /// </summary>
        /// <remarks>
        ///     This will throw a <see cref="System.OperationCanceledException" /> when a <see cref="IStage" /> was canceled. This
        ///     is equivalent to:
        ///     <code>RegisterForCancel(() => throw new OperationCanceledException("An execution has been canceled."));</code>
        /// </remarks>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder ThrowOnCancel() => ThrowOnCancel<IStage>();

        /// <summary>
        ///     Registers a callback which should be executed when a stage of type <see cref="T" /> was canceled.
        /// </summary>
        /// <remarks>
        ///     This will throw a <see cref="System.OperationCanceledException" /> when a <see cref="T" /> was canceled. This is
        ///     equivalent to:
        ///     <code>
        /// RegisterForCancel&lt;T&gt;(() =&gt; throw new OperationCanceledException("An execution has been canceled.")
        /// </code>
        /// </remarks>
        /// <typeparam name="T">The type of the stage which invokes the callback.</typeparam>
        /// <returns>The builder instance.</returns>
        public PipelineBuilder ThrowOnCancel<T>() where T : class, IStage
        {
            // The exception is thrown from inside the cancel callbacks, so any cancel callbacks
            // registered after this one do not run.
            RegisterForCancel<T>(stage => throw new OperationCanceledException("A stage has been canceled.", new StageFailedException(stage)));

            return this;
        }

        public PipelineBuilder UseLogger(IMvxLog logger)
        {
            // Null is accepted and replaced by a NullLog at Build.
            _logger = logger;
            return this;
        }

        private static Func<T, Task> WrapCallback<T>(Action<T> callback) where T : class, IStage
            => stage =>
            {
                // A null action becomes a no-op here, so registration succeeds even though
                // StageCallback rejects null delegates.
                callback?.Invoke(stage);
                return Task.CompletedTask;
            };

        private static Func<T, Exception, Task> WrapCallback<T>(Action<T, Exception> callback)
            where T : class, IStage
            => (stage, exception) =>
            {
                // Same no-op behaviour for a null action as in the single-argument wrapper.
                callback?.Invoke(stage, exception);
                return Task.CompletedTask;
            };
    }
}
