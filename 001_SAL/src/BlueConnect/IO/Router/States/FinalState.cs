/*
 * Ends one run. On entry it fires Reset_Statemashine at once, which moves to a new
 * DisconnectedState, where the head command is finalized and the router is notified.
 */
using System.Diagnostics.CodeAnalysis;
using UTIL.Logging;
using UTIL.StateMachine;

namespace SAL.BlueConnect.IO.Router.States
{
    internal class FinalState : StateBase<IORouterContext>
    {
        protected override Transition<IORouterContext>[] Transitions
        {
            get { return new[] {new Transition<IORouterContext>(new DisconnectedState(), "Reset_Statemashine")}; }
        }

        public override void Enter(IORouterContext Context)
        {
            Log.Debug("FinalState >> Enter");
            Context.Trigger(IORouterContext.TRIGGER_RESET);
        }
    }
}
