/*
 * Failure state that turns the load's exception into a display message on entry.
 */
using System;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Loading.States
{
    public class LoadFailureState : LoadState
    {
        private readonly Func<Exception, string> _failureFormatter;

        public string FailureMessage { get; private set; }

        public LoadFailureState(string name, LoadStateMachine stateMachine, Func<Exception, string> failureFormatter)
            : base(name, stateMachine)
        {
            Guard.NotNull(failureFormatter, nameof(failureFormatter));
            _failureFormatter = failureFormatter;
        }

        internal override void TransitioningFrom(LoadState state, object parameter = null)
        {
            // LoadingState passes the caught exception as the parameter; the message is formatted
            // once here and kept until the state is entered again.
            FailureMessage = _failureFormatter((Exception)parameter);
        }
    }
}
