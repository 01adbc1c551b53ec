/*
 * Recovers from a dropped connection during sending or receiving, with SendingRetries as the
 * budget. Below the limit it increments the counter, readies the sequence for reconnecting and
 * triggers Connect, whose action calls the device's Connect. At the limit it cancels the action
 * sequence and triggers Disconnected into a final state.
 */
using UTIL.Logging;
using UTIL.StateMachine;

namespace SAL.BlueConnect.IO.Router.States
{
    class ReConnectState : StateBase<IORouterContext>
    {
        static Transition<IORouterContext> TRANSITION_CONNECT = new Transition<IORouterContext>(ConnectingState.Instance, "Connect", null, context =>
        {
            context.ActionSequence.Device.Connect();
        });

        static Transition<IORouterContext> TRANSITION_DISCONNECTED = new Transition<IORouterContext>(new FinalState(), "Disconnected");
        protected override Transition<IORouterContext>[] Transitions
        {
            get
            {
                return new Transition<IORouterContext>[]
                {
                    TRANSITION_CONNECT,
                    TRANSITION_DISCONNECTED
                };
            }
        }

        public override void Enter(IORouterContext Context)
        {
            // SendingState's retry guard advances the same counter, so failed sends and reconnects
            // share one budget: at 0 or 1 a reconnect is tried, and at 2 the sequence is
            // cancelled.
            if (Context.SendingRetries >= 2)
            {
                Context.ActionSequence.CancelActionSequence(IORouterResult.FAILED_ACTION_SEQ, new UTIL.StateReportHandling.ErrorReport(5, "Max Retries"));
                Context.Trigger("Disconnected");
                return;
            }
            else
                Context.SendingRetries++;

            Context.ActionSequence.ReadyForReconnect();
            Context.Trigger("Connect");
        }
    }
}
