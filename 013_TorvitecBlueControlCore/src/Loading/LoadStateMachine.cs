/*
 * Drives a page's content loading through a small state machine and exposes the outcome as
 * bindable flags. The constructor creates one object per state and a table of allowed moves.
 * Loading may end in one of three loaded states, a failure or a cancellation; every other state
 * may only go back to Loading. TransitionTo checks the move under a lock, notifies the old state,
 * switches state, records it in a history stack and then notifies the new state, which may start a
 * load or call back into the view model. Afterwards all properties are raised as changed, and
 * visibility changes go to whichever state is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.BlueControl.Core.Loading.States;
using Torvitec.BlueControl.Core.ViewModels;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Core.Loading
{
    public class LoadStateMachine : MvxNotifyPropertyChanged, ILoadStateMachine, IViewVisibilityAware
    {
        public delegate void OnContentLoaded(LoadResult result);
        public delegate Task<LoadResult> Loader(LoadIntent loadIntent, object parameter, CancellationToken cancellationToken);

        private readonly object _lock;
        private readonly IMvxLog _log;

        /// <summary>
        /// Order matters: _currentStateIndex starts at 0, so Initial must stay first to be the
        /// starting state.
        /// </summary>
        private readonly LoadState[] _states;
        private readonly Dictionary<LoadState, LoadState[]> _validTransitions;
        /// <summary>
        /// Every state entered is pushed and none is popped here, so this holds the full history;
        /// Initial never appears because nothing transitions into it.
        /// </summary>
        private readonly Stack<LoadState> _performedTransitions = new Stack<LoadState>();

        internal InitialState Initial { get; }
        internal LoadingState Loading { get; }
        internal LoadCancelledState LoadingCancelled { get; }
        /// <summary>
        /// The three loaded states share one class and are told apart only by instance.
        /// </summary>
        internal LoadedState EmptyContentLoaded { get; }
        internal LoadedState FullyLoaded { get; }
        internal LoadedState PartiallyLoaded { get; }
        internal LoadFailureState LoadFailure { get; }

        private int _currentStateIndex;

        public LoadState CurrentState
        {
            get => _states[_currentStateIndex];
            internal set
            {
                Guard.NotNull(value, nameof(value));

                // LoadState does not override Equals, so only these exact instances are found; a
                // state belonging to another machine gives -1.
                var newStateIndex = Array.IndexOf<LoadState>(_states, value);

                if (newStateIndex == -1)
                {
                    throw new InvalidStateTransitionException("Unable to transition to unknown state " + value.Name);
                }

                _currentStateIndex = newStateIndex;
            }
        }

        public bool IsLoaded => CurrentState is LoadedState;

        public bool IsLoading => CurrentState is LoadingState;

        public bool IsFailure => CurrentState is LoadFailureState;

        public bool IsNotFailure => !(CurrentState is LoadFailureState);

        /// <summary>
        /// For example, going from Initial to Loading leaves [Loading] in the history, so it counts
        /// as initially loading; entering Loading after FullyLoaded finds a loaded state in the
        /// history, so it counts as reloading.
        /// </summary>
        public bool IsInitiallyLoading => CurrentState is LoadingState && HasBeenLoadedBefore == false;

        public bool IsReloading => CurrentState is LoadingState && HasBeenLoadedBefore;

        public bool HasBeenLoadedBefore => _performedTransitions.Any(t => t is LoadedState);

        public bool ReloadOnReappear { get; set; } = true;

        public bool IsEmpty => CurrentState == EmptyContentLoaded;

        public bool HasContent => CurrentState == FullyLoaded || CurrentState == PartiallyLoaded;

        public bool HasFullContent => CurrentState == FullyLoaded;

        public bool HasPartialContent => CurrentState == PartiallyLoaded;

        /// <summary>
        /// Based on history: after EmptyContentLoaded then Loading it is true through IsReloading
        /// even though nothing was shown, and after FullyLoaded then LoadFailure it stays true
        /// because FullyLoaded remains in the history.
        /// </summary>
        public bool HasContentOrReloading => IsReloading || _performedTransitions.Any(t => t == FullyLoaded || t == PartiallyLoaded);

        /// <summary>
        /// Null in every state except LoadFailure.
        /// </summary>
        public string FailureMessage => (CurrentState as LoadFailureState)?.FailureMessage;

        public LoadStateMachine(Loader loader,
            OnContentLoaded onContentLoaded,
            Func<Exception, string> failureFormatter,
            IMvxLog log)
        {
            Guard.NotNull(loader, nameof(loader));
            Guard.NotNull(onContentLoaded, nameof(onContentLoaded));
            Guard.NotNull(failureFormatter, nameof(failureFormatter));
            Guard.NotNull(log, nameof(log));

            Initial = new InitialState(nameof(Initial), this);
            Loading = new LoadingState(nameof(Loading), this, loader);
            LoadingCancelled = new LoadCancelledState(nameof(LoadingCancelled), this);
            EmptyContentLoaded = new LoadedState(nameof(EmptyContentLoaded), this, onContentLoaded);
            FullyLoaded = new LoadedState(nameof(FullyLoaded), this, onContentLoaded);
            PartiallyLoaded = new LoadedState(nameof(PartiallyLoaded), this, onContentLoaded);
            LoadFailure = new LoadFailureState(nameof(LoadFailure), this, failureFormatter);

            _log = log;

            _states = new LoadState[]
            {
                Initial,
                Loading,
                LoadingCancelled,
                EmptyContentLoaded,
                FullyLoaded,
                PartiallyLoaded,
                LoadFailure
            };

            _validTransitions = new Dictionary<LoadState, LoadState[]>
            {
                {Initial, new LoadState[] {Loading}},
                {Loading, new LoadState[]{EmptyContentLoaded, FullyLoaded, PartiallyLoaded, LoadFailure, LoadingCancelled}},
                {LoadingCancelled, new LoadState[]{Loading }},
                {EmptyContentLoaded, new LoadState[]{Loading }},
                {FullyLoaded, new LoadState[]{Loading }},
                {PartiallyLoaded, new LoadState[]{Loading }},
                {LoadFailure, new LoadState[]{Loading }}
            };

            // The private states array doubles as the lock object, which no outside code holds.
            _lock = _states;
        }

        public void TransitionTo(LoadState state, object parameter = null)
        {
            Guard.NotNull(state, nameof(state));

            // only one thread at a time should be in this code section
            lock (_lock)
            {
                // sanity check: don't change state if the state wouldn't change
                if (CurrentState == state)
                {
                    // Asking for the current state again, such as triggering a load while already
                    // loading, is ignored and its parameter is dropped.
                    return;
                }

                // For example, moving from Initial to FullyLoaded throws and lists Loading as the
                // only valid transition.
                var validTransitions = _validTransitions[CurrentState];
                if (Array.IndexOf(validTransitions, state) == -1)
                {
                    var validTransitionNames = validTransitions.Select(s => s.Name);
                    throw new InvalidStateTransitionException($"There's no transition from state {CurrentState.Name} to {state.Name}. Valid transitions: {string.Join(", ", validTransitionNames)}");
                }

                _log.Trace("Transitioning from state " + CurrentState.Name + " to " + state.Name);

                // In this order the old state reacts before the switch, and the new state is
                // already current when its hook runs. LoadingState's hook starts the load and
                // LoadedState's hook calls OnContentLoaded, both while the lock is held.
                var oldState = CurrentState;

                // first inform current state of transition
                oldState.TransitioningTo(state);

                // now transition
                CurrentState = state;
                _performedTransitions.Push(state);

                // inform the new state of the transition
                state.TransitioningFrom(oldState, parameter);
            }

            // Raised after the lock is released, and for every property, since nearly all of them
            // derive from CurrentState.
            RaiseAllPropertiesChanged();
        }

        private ICommand _loadContentCommand;
        /// <summary>
        /// The command parameter reaches the loader as its parameter through the Loading state's
        /// entry hook.
        /// </summary>
        public ICommand LoadContentCommand =>
            _loadContentCommand ?? (_loadContentCommand = new MvxCommand<object>(TriggerLoadContent));

        public void TriggerLoadContent(object payload)
        {
            TransitionTo(Loading, payload);
        }

        /// <summary>
        /// For example, in Initial this starts the first load, and in Loading, going invisible
        /// cancels that load's token.
        /// </summary>
        public void OnViewVisibleChanged(bool isVisible)
        {
            CurrentState.OnViewVisibleChanged(isVisible);
        }
    }
}
