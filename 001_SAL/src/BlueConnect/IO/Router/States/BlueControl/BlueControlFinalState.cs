/*
 * Terminal state of the BlueControl machine: on entry it reports Context.Result to the router, and
 * Reset_Statemashine_BlueControl takes it back to a new disconnected state.
 */
using UTIL.Logging;
using UTIL.StateMachine;

namespace SAL.BlueConnect.IO.Router.States.BlueControl
{
    class BlueControlFinalState : FinalState
    {
        protected override Transition<IORouterContext>[] Transitions
        {
            get
            {
                return new Transition<IORouterContext>[]
                {
                    new Transition<IORouterContext>(new BlueControlDisconnectedState(), "Reset_Statemashine_BlueControl")
                };
            }
        }

        public override void Enter(IORouterContext Context)
        {
            Log.Debug("BlueControlFinalState >> Enter");
            Context.Router.NotifyFinished(Context.Result);
        }




    }
}
