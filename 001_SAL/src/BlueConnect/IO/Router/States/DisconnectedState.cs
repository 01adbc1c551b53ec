/*
 * Idle state of the IO router. On entry it dequeues the head command, finalizes it and, if there
 * was one, reports the context's Result to the router. A Connect trigger then calls Device.Connect
 * and moves to ConnectingState.
 */
using UTIL.Helper;
using UTIL.StateMachine;

namespace SAL.BlueConnect.IO.Router.States
{
    internal class DisconnectedState : StateBase<IORouterContext>
    {
        public static readonly DisconnectedState Instance = new DisconnectedState();

        private static readonly Transition<IORouterContext> TRANSITION_CONNECT = new Transition<IORouterContext>(
            ConnectingState.Instance, IORouterContext.TRIGGER_CONNECT, null,
            context => context.ActionSequence.Device.Connect());

        protected override Transition<IORouterContext>[] Transitions
        {
            get { return new[] {TRANSITION_CONNECT}; }
        }

        public override void Enter(IORouterContext Context)
        {
            var cleanup = false;
            IOActionCommand command = Context.ActionSequence.IOCommands.Dequeue();
            if (command != null)
            {
                command.TryTransitionToFinal();
                cleanup = true;
            }

            // The router is notified only when a command was dequeued.
            if (cleanup)
                Context.Router.NotifyFinished(Context.Result);
        }
    }
}
