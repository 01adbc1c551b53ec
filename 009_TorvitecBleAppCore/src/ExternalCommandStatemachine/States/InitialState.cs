/*
 * Starting state whose only transition moves to ScanningState on the scan trigger that
 * ExternalCommandStateMachineBase.Run sends.
 */
using Torvitec.BleApp.Core.ExternalCommandStatemachine;
using UTIL.Logging;
using UTIL.StateMachine;

namespace Torvitec.BleApp.Core.ExternalCommandStatemachine.States
{
    /// <summary>
    /// Initialer Zustand vom Router
    /// </summary>
    public class InitialState : StateBase<ExternalCommandContextBase>
    {
        /// <summary>
        /// Shared instance; because the transition is static, every InitialState points at the same
        /// ScanningState object.
        /// </summary>
        public static readonly InitialState Instance = new InitialState();

        private static readonly Transition<ExternalCommandContextBase> TRANSITION_CONNECT = new Transition<ExternalCommandContextBase>(new ScanningState(), ExternalCommandContextBase.TRIGGER_SCAN);

        protected override Transition<ExternalCommandContextBase>[] Transitions => new Transition<ExternalCommandContextBase>[]{TRANSITION_CONNECT};

        public override void Exit(ExternalCommandContextBase Context)
        {
            base.Exit(Context);
        }
    }
}
