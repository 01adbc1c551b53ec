/*
 * Ends an action sequence once the link to the device is lost. On entry it cancels the sequence
 * with the DISCONNECT result and a success report with code 900, then immediately triggers the
 * disconnected transition to the final state. The connect transition, whose action calls Connect
 * on the sequence's device and which leads to the connecting state, is taken only when
 * "Connect_BlueControl" is triggered on this state.
 */
using UTIL.Extensions;
using UTIL.Logging;
using UTIL.StateMachine;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.IO.Router.States.BlueControl
{
    class BlueControlReConnectState : ReConnectState
    {
        /// <summary>
        /// The TransitionConnect
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_CONNECT = new Transition<IORouterContext>(new BlueControlConnectingState(), "Connect_BlueControl", null, context =>
        {
            context.ActionSequence.Device.Connect();
        });

        /// <summary>
        /// The TransitionDisconnected
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_DISCONNECTED = new Transition<IORouterContext>(new BlueControlFinalState(), "Disconnected_BlueControl");

        /// <summary>
        /// Gets the Transitions
        /// </summary>
        protected override Transition<IORouterContext>[] Transitions => new[]
        {
            TRANSITION_CONNECT,
            TRANSITION_DISCONNECTED
        };

        /// <summary>
        /// The Enter
        /// </summary>
        /// <param name="Context">The Context<see cref="IORouterContext"/></param>
        public override void Enter(IORouterContext Context)
        {
            Context.ActionSequence.CancelActionSequence(IORouterResult.DISCONNECT, new SuccessReport(900, 900.GetDescription()));
            Context.Trigger("Disconnected_BlueControl");
        }
    }
}
