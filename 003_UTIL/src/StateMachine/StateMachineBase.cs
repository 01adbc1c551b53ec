using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;

using UTIL.Logging;

namespace UTIL.StateMachine
{
	/*
	 * This uml State machine is intended to be abstract in order to make it as
	 * generic as possible. It is intended to be used by mainly
	 * synchronous / iterative applications.
	 *
	 * Important Notice: Don't be tempted to lock Or use semaphores
	 * when trying to bring concurrency into play because this class
	 * heavily triggers itself in chain reaction and therefore will probably
	 * end up in a deadlock!
	 * The ProcessTriggers Method itself deque's triggers from the triggerbuffer
	 * until it is empty.
	 *
	 *
	 */

	public abstract class StateMachineBase<StateContext>
	{
		//State machines need a context so I provide a way to implement access to it
		protected abstract StateContext Context { get; }

		//hold the currently active state
		protected StateBase<StateContext> ActiveState { get; private set; }

		//Hold All kinds of transition inducing events that are passed in real time
		//as they come and are processed as they are available
		private Queue<object> bufferedTriggers = new Queue<object>();

		/*
		 * only true whilst processing, make sure any event or trigger occuring whilst processing will
		 * not start a second processing chain which would cause the state machine to process states in the wrong order
		 */
		protected bool IsProcessingTriggers { get; private set; }

		/// <summary>
		/// The initial state's Enter is not called here; the first Enter happens only on a later
		/// outer transition.
		/// </summary>
		public StateMachineBase(StateBase<StateContext> initialState)
		{
			this.ActiveState = initialState;
		}

		protected virtual void ActiveStateChanged(StateBase<StateContext> oldState, StateBase<StateContext> newState)
		{
		}

		/// <summary>
		/// Put A Trigger on the appending list of triggers to be
		/// Processed in a fifo kind of pattern.
		/// </summary>
		/// <param name="trigger">A Transition inducing event</param>
		/// <returns></returns>
		protected bool SetTrigger(object trigger)
		{
			this.bufferedTriggers.Enqueue(trigger);
			return true;
		}

		/// <summary>
		/// Start process till the triggerBuffer is empty
		/// </summary>
		/// <returns></returns>
		protected bool ProcessTrigger()
		{
			//don't start our processing if we are already processing
			//eg. RaiseEvent creates a trigger and sets it to causeProcessing
			//which itself is processing all incoming triggers to the next state which
			//raisEvents and sets it triggers -> no processing needed as we are
			//already in a chain of processing events and will dequeue all triggers coming in
			if (this.IsProcessingTriggers)
			{
				return true;
			}
			//we will now process all triggers
			this.IsProcessingTriggers = true;
			try
			{

			//As long as we have triggers, we will process all of them
			while (this.bufferedTriggers.Count > 0)
			{
				var currentTrigger = this.bufferedTriggers.Dequeue();
				StateBase<StateContext> previousActiveState = this.ActiveState;
				//Find transition

#warning this log statement is slow and just for debugging purposes!
                Log.Debug("ActiveState:" +ActiveState.ToString());
				
				//flag that determines wheter a transition has been found
				var activeStateChanged = false;

				//Look for transition in our active state
				var transition = this.ActiveState.GetTransitionForTrigger(currentTrigger, this.Context);

				//Check transition Type
				if (!transition.IsInnerTransition)
				{
					this.ActiveState.Exit(this.Context);
					// During the action ActiveState is Empty, so a trigger raised there is only
					// queued and not evaluated against the old state.
					this.ActiveState = StateBase<StateContext>.Empty;
				}

				//exeucte action
				transition.Action(this.Context);

				//if we found a transition
				if (transition != Transition<StateContext>.Empty)
				{
					//warn if it has no target state
					if (transition.TargetState == StateBase<StateContext>.Empty)
					{
						Log.Warn("Attempt to set the State StateBase.Empty as ActiveState! Did something went wrong here?");
					}
					// For an outer transition Enter runs on the target state before
					// ActiveStateChanged is raised.
					this.ActiveState = transition.TargetState;
					activeStateChanged = true;
				}

				//Check Transition Type
				if (!transition.IsInnerTransition)
				{
					this.ActiveState.Enter(this.Context);
				}

				//call ActiveSate changed if we had a transition
				if (activeStateChanged)
				{
					this.ActiveStateChanged(oldState: previousActiveState, newState: this.ActiveState);
				}
			}

			}
			finally
			{
				//not more triggers to process
				this.IsProcessingTriggers = false;
			}
			return true;
		}
	}
}
