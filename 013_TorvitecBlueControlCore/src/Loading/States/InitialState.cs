/*
 * Starting state whose one behavior is to begin loading when the view becomes visible.
 */
namespace Torvitec.BlueControl.Core.Loading.States
{
    public class InitialState : LoadState
    {
        public InitialState(string name, LoadStateMachine stateMachine) : base(name, stateMachine)
        {
        }

        internal override void OnViewIsVisible()
        {
            TransitionTo(StateMachine.Loading);
        }
    }
}
