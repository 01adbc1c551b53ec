/*
 * Extends the generic state machine for external commands and reports the end of a run through
 * OnStateMachineFinished, together with the ExternalCommandResult. Run starts a flow by sending
 * the scan trigger to Context, and Dispose disposes that context; both go through the Context
 * property, which derived machines can override.
 */
using System;
using System.Linq;
using Torvitec.BleApp.Core.ExternalCommandStatemachine;
using MvvmCross.Base;
using UTIL.Logging;
using UTIL.StateMachine;

namespace Torvitec.BleApp.Core.ExternalCommandStatemachine
{
    public class ExternalCommandStateMachineBase : StateMachineBase<ExternalCommandContextBase>, IDisposable
    {
        public event ExternalCommandStateMachineResultHandler OnStateMachineFinished = (a, b) => { };
        public delegate void ExternalCommandStateMachineResultHandler(ExternalCommandStateMachineBase sender,ExternalCommandResult result);
        public ExternalCommandStateMachineBase(StateBase<ExternalCommandContextBase> initState) : base(initState)
        {

        }

        protected override ExternalCommandContextBase Context { get => null; }

        /// <summary>
        /// Protected internal so FinalState in the same assembly can call it when the flow ends.
        /// </summary>
        protected internal virtual void NotifyFinished(ExternalCommandResult result)
        {
            TriggerRouterFinished(this, result);
        }

        protected void TriggerRouterFinished(ExternalCommandStateMachineBase stateMachine, ExternalCommandResult result)
        {
            OnStateMachineFinished?.Invoke(stateMachine, result);
        }

        protected void Run()
        {
            Context.Trigger(ExternalCommandContextBase.TRIGGER_SCAN);
        }

        public void Dispose()
        {
            Context.Dispose();
            Log.Error("test", "Disposing from StateMachine", 37);
        }
    }
}
