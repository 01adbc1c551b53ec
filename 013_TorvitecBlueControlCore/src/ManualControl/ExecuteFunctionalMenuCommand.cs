/*
 * Runs a functional list menu against the connected device through a pipeline of four stages and
 * keeps the pipeline's outcome as a boolean. ExecuteAsyncCore marks the menu on a cloned menu
 * lifecycle. It registers that lifecycle and the context's device in a child IoC container, which
 * is used to build the stages. A new DevicePayload is passed through the stages. Result holds the
 * value from the last run, so read it only after the returned task completes.
 */
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Commands;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Extensions.MvvmCross.IoC;
using Torvitec.BlueControl.Core.ManualControl.Stages;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Stateful;
using Torvitec.BlueControl.Core.Pipelining;
using Torvitec.BlueControl.Core.Pipelining.Payload;
using Torvitec.BlueControl.Core.Pipelining.Stages;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore;
using Torvitec.Core;
using MvvmCross.IoC;

namespace Torvitec.BlueControl.Core.ManualControl
{
    public class ExecuteFunctionalMenuCommand
        : AsyncCommand<StatefulParameteredMenu<FunctionalListMenu>>, IAsyncCommandWithResult<bool>
    {
        private readonly IMvxIoCProvider _iocProvider;
        private readonly IConnectionAwareContext _context;

        public ExecuteFunctionalMenuCommand(IMvxIoCProvider iocProvider, IConnectionAwareContext context)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(context, nameof(context));

            _iocProvider = iocProvider;
            _context = context;
        }

        public bool Result { get; private set; }

        /// <summary>
        /// Entry point for untyped callers. A parameter that is not a
        /// StatefulParameteredMenu&lt;FunctionalListMenu&gt;, null included, completes at once
        /// without running anything and leaves Result unchanged.
        /// </summary>
        public Task ExecuteAsync(object parameter)
        {
            return parameter is StatefulParameteredMenu<FunctionalListMenu> menu
                ? ExecuteAsyncCore(menu)
                : Task.CompletedTask;
        }

        protected override async Task ExecuteAsyncCore(StatefulParameteredMenu<FunctionalListMenu> parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));

            // Mark is applied to this clone, the object handed to the pipeline, not to
            // _context.Lifecycle itself. FlushChanges runs before the mark is made.
            var lifecycle = _context.Lifecycle.Clone();
            lifecycle.FlushChanges();

            lifecycle.Mark(parameter.ToMenuValue(), parameter.Origin);

            // Stages built from this child container get this run's lifecycle and the context's
            // device when they ask for IMenuLifecycle and IAsyncDevice.
            var pipelineContainer = _iocProvider.CreateChildContainer(container =>
            {
                container.RegisterSingleton<IMenuLifecycle>(lifecycle);
                container.RegisterSingleton<IAsyncDevice>(_context.Device);
            });

            var payload = new DevicePayload();
            var result = await new PipelineBuilder(
                             pipelineContainer,
                             pipelineContainer.Resolve<IStageConstructionService>())
                         .Add<EvaluateLifecycleStage>(_context)
                         .Add<TransmissionStage>()
                         .Add<FollowingProcedureStage>(_context)
                         .Add<PresentControlResponseStage>()
                         .Build()
                         .RunAsync(payload)
                         .ConfigureAwait(false);

            Result = (bool) result;
        }
    }
}
