/*
 * Shared class for the empty, full and partial loaded states; entering any of them reports the
 * load result to the view model.
 */
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Loading.States
{
    public class LoadedState : LoadState
    {
        private readonly LoadStateMachine.OnContentLoaded _onContentLoaded;

        public LoadedState(string name, LoadStateMachine stateMachine, LoadStateMachine.OnContentLoaded onContentLoaded)
            : base(name, stateMachine)
        {
            Guard.NotNull(onContentLoaded, nameof(onContentLoaded));
            _onContentLoaded = onContentLoaded;
        }

        internal override void TransitioningFrom(LoadState state, object parameter = null)
        {
            base.TransitioningFrom(state, parameter);
            // The parameter is the LoadResult that LoadingState passed when the load finished.
            _onContentLoaded((LoadResult)parameter);
        }

        internal override void OnViewIsVisible()
        {
            base.OnViewIsVisible();
            // By default, showing the view again reloads; setting ReloadOnReappear to false keeps
            // the loaded content.
            if (StateMachine.ReloadOnReappear)
            {
                TransitionTo(StateMachine.Loading);
            }
        }
    }
}
