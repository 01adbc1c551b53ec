/*
 * Ends a failed flow: on entry it stores FAILED_TO_SEND and fires the cancel trigger, which its
 * only transition maps to FinalState, so the failure is reported at once.
 */
using UTIL.Logging;
using UTIL.StateMachine;

namespace Torvitec.BleApp.Core.ExternalCommandStatemachine.States
{
    /// <summary>
    /// Fehlerauswertung des Routers
    /// </summary>
    public class ErrorState : StateBase<ExternalCommandContextBase>
    {
        /// <summary>
        /// Static, so all ErrorState objects share one transition and one FinalState instance.
        /// </summary>
        private static readonly Transition<ExternalCommandContextBase> TRANSITION_FINAL = new Transition<ExternalCommandContextBase>(new FinalState(), ExternalCommandContextBase.TRIGGER_SEND_FAILED_CANCEL); 

        protected override Transition<ExternalCommandContextBase>[] Transitions => new Transition<ExternalCommandContextBase>[]{TRANSITION_FINAL};

        public override void Enter(ExternalCommandContextBase Context)
        {
            Context.ExternalCommandResult = ExternalCommandResult.FAILED_TO_SEND;
            Context.Trigger(ExternalCommandContextBase.TRIGGER_SEND_FAILED_CANCEL);
        }
    }
}
