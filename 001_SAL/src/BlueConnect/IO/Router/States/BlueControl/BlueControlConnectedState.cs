/*
 * When a BlueControl device is connected, this state gives its receive queue and transmit stream
 * to the router context and moves straight on to the sending state, or to the reconnect state if
 * the device drops.
 */
using UTIL.Logging;
using UTIL.StateMachine;

namespace SAL.BlueConnect.IO.Router.States.BlueControl
{
    class BlueControlConnectedState : ConnectedState
    {
        public override void Enter(IORouterContext Context)
        {
            Log.Debug("BlueControlConnectedState >> Enter");
            // Both endpoints are registered before the trigger fires, so the context already holds
            // the device's queue and stream when the next state runs.
            Context.RegisterRxQueue(Context.ActionSequence.Device.RxQueue);
            Context.RegisterTxStream(Context.ActionSequence.Device.TxStream);
            Context.Trigger("Start Sending_Receiving_BlueControl");
        }

        protected override Transition<IORouterContext>[] Transitions
        {
            get
            {
                return new Transition<IORouterContext>[]
                {
                    TRANSITION_SEND_RECEIVE,
                    TRANSITION_DISCONNECTED_BLC
                };
            }
        }

        private static readonly Transition<IORouterContext> TRANSITION_SEND_RECEIVE = new Transition<IORouterContext>(new BlueControlSendingState(), "Start Sending_Receiving_BlueControl");
        private static readonly Transition<IORouterContext> TRANSITION_DISCONNECTED_BLC = new Transition<IORouterContext>(new BlueControlReConnectState(), "Disconnected_BlueControl");

    }
}
