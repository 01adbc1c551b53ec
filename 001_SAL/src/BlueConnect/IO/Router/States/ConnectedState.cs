/*
 * Connected state of the IO router. On entry it drops a finished head command, points the context
 * at the device's receive queue and transmit stream, and fires SendAction so that one of its own
 * transitions runs at once. If a command is left to run, SendAction finalizes the head command and
 * moves to SendingState. If none is left, it sets Result to SUCCESS and moves to
 * DisconnectingState. A Disconnected trigger moves to ReConnectState.
 */
using System.Linq;
using UTIL.Helper;
using UTIL.Logging;
using UTIL.StateMachine;

namespace SAL.BlueConnect.IO.Router.States
{
    internal class ConnectedState : StateBase<IORouterContext>
    {
        public static readonly ConnectedState Instance = new ConnectedState();

        /// <summary>
        /// TRANSITION_SEND1 and TRANSITION_SEND2 both return this one object.
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_SEND = new Transition<IORouterContext>(
            new SendingState(), "SendAction", CommandAvailable, FinalizeCommand);

        public static Transition<IORouterContext> TRANSITION_SEND1
        {
            get { return TRANSITION_SEND; }
        }

        public static Transition<IORouterContext> TRANSITION_SEND2
        {
            get { return TRANSITION_SEND; }
        }

        /// <summary>
        /// This shares the SendAction trigger with TRANSITION_SEND but uses the negated guard, so
        /// for the same queue state exactly one of the two guards is true.
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_IO_COMPLETE = new Transition<IORouterContext>(
            new DisconnectingState(), "SendAction", context => !CommandAvailable(context),
            context => context.Result = IORouterResult.SUCCESS);

        private static readonly Transition<IORouterContext> TRANSITION_DISCONNECTED =
            new Transition<IORouterContext>(new ReConnectState(), "Disconnected");

        /// <summary>
        /// Returns true only when the queue has a head command that is not FINISHED. Example: [A
        /// finished] gives false, so SendAction completes the IO; [A not finished, B] gives true.
        /// </summary>
        private static bool CommandAvailable(IORouterContext context)
        {
            Log.Debug(string.Format("ActionSequenceCount:{0}", context.ActionSequence.IOCommands.Count));
            var commandAvailable = context.ActionSequence.IOCommands.Count > 0;
            var executingCommandFinished = false;
            var executingCommand = context.ActionSequence.IOCommands.FirstOrDefault();
            if (executingCommand != null && executingCommand.IOCommandState == IOCommandState.FINISHED)
            {
                executingCommandFinished = true;
            }

            return commandAvailable && !executingCommandFinished;
        }

        protected override Transition<IORouterContext>[] Transitions
        {
            get
            {
                return new[] {TRANSITION_SEND1, TRANSITION_IO_COMPLETE, TRANSITION_DISCONNECTED};
            }
        }

        public override void Enter(IORouterContext Context)
        {
            Log.Debug("ConnectedState >> Enter");
            // This runs before the trigger so that a finished command with a successor is gone and
            // CommandAvailable looks at the next one.
            RemoveCommand(Context);
            Context.RegisterRxQueue(Context.ActionSequence.Device.RxQueue);
            Context.RegisterTxStream(Context.ActionSequence.Device.TxStream);
            // The receive queue and transmit stream are registered before this trigger so that
            // their events raise triggers once sending starts.
            Context.Trigger(IORouterContext.TRIGGER_SEND_ACTION);
        }

        private static void FinalizeCommand(IORouterContext context)
        {
            var command = context.ActionSequence.IOCommands.FirstOrDefault();
            if (command != null)
                command.TryTransitionToFinal();
        }

        /// <summary>
        /// The last command is kept even when FINISHED, so DisconnectedState can later dequeue it,
        /// finalize it and notify the router. Example: [A finished, B] dequeues A; [A finished]
        /// leaves A in place.
        /// </summary>
        private void RemoveCommand(IORouterContext context)
        {
            var executingCommand = context.ActionSequence.IOCommands.FirstOrDefault();
            var lastCommand = context.ActionSequence.IOCommands.Count == 1;
            if (executingCommand != null && !lastCommand &&
                executingCommand.IOCommandState == IOCommandState.FINISHED)
            {
                context.ActionSequence.IOCommands.Dequeue();
            }
        }
    }
}
