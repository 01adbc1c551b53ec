/*
 * Base class for all load states. Each state holds its name and owning machine and overrides only
 * the no-op hooks it needs. The machine calls TransitioningTo on the state being left and
 * TransitioningFrom on the state being entered. Visibility changes are split between the visible
 * and invisible hooks.
 */
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.BlueControl.Core.ViewModels;
using Torvitec.Core;
using MvvmCross.Logging;

namespace Torvitec.BlueControl.Core.Loading.States
{
    public abstract class LoadState : IViewVisibilityAware
    {
        protected LoadStateMachine StateMachine { get; }

        protected LoadState(string name, LoadStateMachine stateMachine)
        {
            Guard.NotNull(name, nameof(name));
            Guard.NotNull(stateMachine, nameof(stateMachine));
            Name = name;
            StateMachine = stateMachine;
        }

        public string Name { get; }

        /// <summary>
        /// Goes through the machine, so moves started by a state still follow the transition table
        /// and the lock.
        /// </summary>
        protected void TransitionTo(LoadState state, object parameter = null)
        {
            StateMachine.TransitionTo(state, parameter);
        }

        internal virtual void TransitioningTo(LoadState state)
        {
        }

        internal virtual void TransitioningFrom(LoadState state, object parameter = null)
        {
        }

        internal virtual void OnViewIsVisible()
        {
        }

        internal virtual void OnViewIsInvisible()
        {
        }

        public void OnViewVisibleChanged(bool isVisible)
        {
            if (isVisible)
            {
                OnViewIsVisible();
            }
            else
            {
                OnViewIsInvisible();
            }
        }

        public override string ToString()
        {
            return GetType().Name + " " + Name;
        }
    }
}
