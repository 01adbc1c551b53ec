/*
 * Entered when the page disappears during a load; showing the view again restarts loading without
 * checking ReloadOnReappear.
 */
namespace Torvitec.BlueControl.Core.Loading.States
{
    public class LoadCancelledState : LoadState
    {
        public LoadCancelledState(string name, LoadStateMachine stateMachine) : base(name, stateMachine)
        {
        }

        internal override void OnViewIsVisible()
        {
            base.OnViewIsVisible();
            TransitionTo(StateMachine.Loading);
        }
    }
}
