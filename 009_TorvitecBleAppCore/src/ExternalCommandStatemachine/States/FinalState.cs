/*
 * Terminal state that, on entry, hands the context's ExternalCommandResult to the state machine's
 * NotifyFinished.
 */
using Torvitec.BleApp.Core.ExternalCommandStatemachine;
using UTIL.StateMachine;

namespace Torvitec.BleApp.Core.ExternalCommandStatemachine.States
{
    /// <summary>
    /// FinalStates am Ende jedes StateFlows
    /// </summary>
    public class FinalState : StateBase<ExternalCommandContextBase>
    {
        /// <summary>
        /// With no transitions, no trigger leads out of this state.
        /// </summary>
        protected override Transition<ExternalCommandContextBase>[] Transitions => new Transition<ExternalCommandContextBase>[0];


        public override void Enter(ExternalCommandContextBase Context)
        {
            Context.externalCommandStateMachineBase.NotifyFinished(Context.ExternalCommandResult);
        }

    }
}
