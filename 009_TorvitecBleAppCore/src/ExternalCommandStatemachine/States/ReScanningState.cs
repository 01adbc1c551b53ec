/*
 * Decides after a failed scan whether to scan again or give up, counting attempts in the context's
 * ScanningRetries.
 */
using UTIL.Logging;
using UTIL.StateMachine;

namespace Torvitec.BleApp.Core.ExternalCommandStatemachine.States
{
    /// <summary>
    /// Scanning FSM
    /// </summary>

    public class ReScanningState : StateBase<ExternalCommandContextBase>
    {

        private static readonly Transition<ExternalCommandContextBase> TRANSITION_SCAN = new Transition<ExternalCommandContextBase>(new ScanningState(), ExternalCommandContextBase.TRIGGER_RESCAN);
        private static readonly Transition<ExternalCommandContextBase> TRANSITION_SCAN_MAX_RETRIES = new Transition<ExternalCommandContextBase>(new FinalState(), ExternalCommandContextBase.TRIGGER_RESCAN_MAX_RETRIES);

        protected override Transition<ExternalCommandContextBase>[] Transitions => new Transition<ExternalCommandContextBase>[] {TRANSITION_SCAN, TRANSITION_SCAN_MAX_RETRIES};

        public override void Enter(ExternalCommandContextBase Context)
        {
            // With MAX_RETRIES_SCAN at 1, the first entry sees 0, increments it to 1 and fires
            // ReScan back to ScanningState. The next entry sees 1, sets DEVICE_NOT_FOUND and ends
            // in FinalState. This state only increments the counter, so the count lasts for the
            // life of the context.
            if (Context.ScanningRetries >= ExternalCommandContextBase.MAX_RETRIES_SCAN)
            {
                Context.ExternalCommandResult = ExternalCommandResult.DEVICE_NOT_FOUND;
                Context.Trigger(ExternalCommandContextBase.TRIGGER_RESCAN_MAX_RETRIES);
            }
            else
            {
                Context.ScanningRetries++;
                Context.Trigger(ExternalCommandContextBase.TRIGGER_RESCAN);
            }
        }
    }
}
