/*
 * Idle state of the BlueControl machine: entering it turns off notifications in the system cache.
 * Its only way out is Connect_BlueControl, which calls the device's Connect and moves to the
 * connecting state.
 */
using UTIL.Logging;
using UTIL.StateMachine;

namespace SAL.BlueConnect.IO.Router.States.BlueControl
{
    class BlueControlDisconnectedState : DisconnectedState
    {
        public static readonly BlueControlDisconnectedState Instance = new BlueControlDisconnectedState();
        private static readonly Transition<IORouterContext> TRANSITION_CONNECT_BLC =
            new Transition<IORouterContext>(new BlueControlConnectingState(), "Connect_BlueControl", null, context =>
            {
                context.ActionSequence.Device.Connect();
            });

        protected override Transition<IORouterContext>[] Transitions
        {
            get
            {
                return new Transition<IORouterContext>[]
                {
                    TRANSITION_CONNECT_BLC
                };
            }
        }

        public override void Enter(IORouterContext Context)
        {
            // The flag is cleared before base.Enter runs, so the base logic already sees
            // notifications turned off.
            Context.SystemCache.NotificationsEnabled = false;
            base.Enter(Context);
        }
    }
}
