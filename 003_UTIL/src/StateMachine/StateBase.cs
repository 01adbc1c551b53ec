using System;

namespace UTIL.StateMachine
{
    /// <summary>
    /// Dummy class in order to properly assign StateType to StateBase via type inference:
    ///
    /// eg.
    /// StateBase<SpecificSateContextClass> myState;
    /// StateMachineBase<SpecificSateContextClass> myStateMachine;
    ///
    /// the following statement woud not work as it is impossible to assign algebraic types
    /// of which we have no information about in the abstract version of StateBase
    /// myState = //to state assignment
    ///
    /// however by declaring as Non generic StateBase we solve this issue:
    /// StateBase myState;
    /// StateMachineBase<SpecificSateContextClass> myStateMachine;
    /// myState = //to state assignment
    /// </summary>
    public abstract class StateBase
    {
    }

    /// <summary>
    /// States return their transitions from Transitions; the first one whose trigger Equals the
    /// incoming trigger and whose condition passes wins, so list order matters.
    /// </summary>
    public abstract class StateBase<StateContext>
    {
        /// <summary>
        /// Shared placeholder state with no transitions; the machine puts it in ActiveState between
        /// Exit and Enter.
        /// </summary>
        public static readonly StateBase<StateContext> Empty = new EmptyState();

        private class EmptyState : StateBase<StateContext>
        {
            protected override Transition<StateContext>[] Transitions => new Transition<StateContext>[0];
        }

        public virtual void Enter(StateContext Context) { }
        public virtual void Exit(StateContext Context) { }

        protected abstract Transition<StateContext>[] Transitions { get; }

        /// <summary>
        /// Returns Transition.Empty when nothing matches or Transitions is null, never null.
        /// Conditions run on every trigger that matches.
        /// </summary>
        internal Transition<StateContext> GetTransitionForTrigger(object trigger, StateContext context)
        {
            if (Transitions == null)
            {
                //Current State does not contain a Target State
                return Transition<StateContext>.Empty;
            }
            foreach (var t in Transitions)
            {
                if (t.Trigger.Equals(trigger) && t.Condition(context))
                {
                    return t;
                }
            }
            return Transition<StateContext>.Empty;
        }
    }
}
