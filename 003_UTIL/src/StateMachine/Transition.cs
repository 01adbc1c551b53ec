/*
 * An immutable state-machine edge: a target state, a trigger compared with Equals, a guard over
 * the context, an action run while switching, and a flag saying whether the switch skips the
 * states' exit and enter.
 */
using System;

namespace UTIL.StateMachine
{

    public class Transition<StateContext>
    {
        /// <summary>
        /// The no-match result: its condition always returns false, its trigger is a fresh private
        /// object, its action is a no-op and it is inner, so returning it calls no exit or enter.
        /// </summary>
        public static readonly Transition<StateContext> Empty = new Transition<StateContext>(null, new object(), ctx => false, null, true);

        public StateBase<StateContext> TargetState { get; private set; }
        public object Trigger { get; private set; }
        public Func<StateContext, Boolean> Condition { get; private set; }

        public Action<StateContext> Action { get; private set; }
        public Boolean IsInnerTransition { get; private set; }

        public Transition(StateBase<StateContext> targetState, object trigger)
            : this(targetState, trigger, null)
        {
        }

        public Transition(StateBase<StateContext> targetState, object trigger, Func<StateContext, Boolean> condition)
            : this(targetState, trigger, condition, null)
        {
        }

        /// <summary>
        /// The shorter overloads chain here with isInnerTransition false.
        /// </summary>
        public Transition(StateBase<StateContext> targetState, object trigger, Func<StateContext, Boolean> condition, Action<StateContext> action)
            : this(targetState, trigger, condition, action, false)
        {
        }

        public Transition(StateBase<StateContext> targetState, object trigger, Func<StateContext, Boolean> condition, Action<StateContext> action, Boolean isInnerTransition)
        {
            TargetState = targetState;
            Trigger = trigger;
            Condition = condition;
            Action = action;
            Condition = condition;
            IsInnerTransition = isInnerTransition;
            // Null delegates become no-op and always-true defaults, so callers can invoke them
            // without null checks.
            if (Action == null)
            {
                Action = (context) => { };
            }

            if (Condition == null)
            {
                Condition = (context) => true;
            }
        }
    }
}
