/*
 * Runs one load each time the machine enters this state. Entry creates a fresh cancellation
 * source, derives the load intent from the previous state and starts the load without awaiting it,
 * storing the task in LastLoadOperation. A result leads to the matching loaded state, carrying the
 * result. An exception leads to LoadFailure, carrying the exception. If the view goes invisible
 * first, the token is cancelled, the registered callback moves to LoadingCancelled, and any later
 * result or cancellation exception is ignored.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Logging;

namespace Torvitec.BlueControl.Core.Loading.States
{
    public class LoadingState : LoadState
    {
        private readonly LoadStateMachine.Loader _loader;
        /// <summary>
        /// Replaced on each entry and cancelled when the view becomes invisible; the running load
        /// keeps the token it captured at start.
        /// </summary>
        private CancellationTokenSource _pageDisappearing;

        internal Task LastLoadOperation { get; private set; }

        public LoadingState(string name, LoadStateMachine stateMachine, LoadStateMachine.Loader loader)
            : base(name, stateMachine)
        {
            Guard.NotNull(loader, nameof(loader));
            _loader = loader;
        }

        internal override void TransitioningFrom(LoadState state, object parameter = null)
        {
            _pageDisappearing = new CancellationTokenSource();
            // For example, coming from FullyLoaded gives HadFullContent, while Initial,
            // LoadingCancelled and LoadFailure all give Initial.
            var intent = LoadIntentForState(state);
            LastLoadOperation = LoadContent(intent, parameter);
            LastLoadOperation.InterceptFailures();
        }

        private LoadIntent LoadIntentForState(LoadState state)
        {
            if (state == StateMachine.EmptyContentLoaded)
            {
                return LoadIntent.WasEmpty;
            }
            if (state == StateMachine.FullyLoaded)
            {
                return LoadIntent.HadFullContent;
            }
            if (state == StateMachine.PartiallyLoaded)
            {
                return LoadIntent.HadPartialContent;
            }

            return LoadIntent.Initial;
        }

        private async Task LoadContent(LoadIntent intent, object parameter)
        {
            var token = _pageDisappearing.Token;
            // Yielding lets the machine finish entering Loading (the history push, lock release
            // and property notifications) before the loader can cause the next transition.
            await Task.Yield();

            try
            {
                // While this load runs, cancelling the token moves the machine to
                // LoadingCancelled; if the token is already cancelled, the callback runs at once.
                token.Register(() =>
                {
                    TransitionTo(StateMachine.LoadingCancelled);
                    return;
                });

                var result = await _loader(intent, parameter, token).ConfigureAwait(continueOnCapturedContext: false);

                // When cancelled, the result is dropped, because the callback above has already
                // moved the machine to LoadingCancelled.
                if (!token.IsCancellationRequested)
                {
                    TransitionTo(NextStateForResult(result), result);
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                // this is okay since the page will reappear and reload the content
                return;
            }
            catch (Exception ex)
            {
                // Any other exception, including a cancellation from a token other than this one,
                // becomes LoadFailure with the exception as its parameter.
                TransitionTo(StateMachine.LoadFailure, ex);
            }
        }

        /// <summary>
        /// Any value not matched below falls back to EmptyContentLoaded.
        /// </summary>
        private LoadedState NextStateForResult(LoadResult result)
        {
            switch (result)
            {
                case LoadResult.HasFullContent:
                    return StateMachine.FullyLoaded;

                case LoadResult.HasPartialContent:
                    return StateMachine.PartiallyLoaded;

                case LoadResult.IsEmpty:
                default:
                    return StateMachine.EmptyContentLoaded;
            }
        }

        internal override void OnViewIsVisible()
        {
            // Ensures a live, uncancelled source exists when the view becomes visible while in
            // this state.
            if (_pageDisappearing == null || _pageDisappearing.Token.IsCancellationRequested)
            {
                _pageDisappearing = new CancellationTokenSource();
            }

            base.OnViewIsVisible();
        }

        internal override void OnViewIsInvisible()
        {
            base.OnViewIsInvisible();
            // Null-conditional, because the view can go invisible before this state has ever been
            // entered.
            _pageDisappearing?.Cancel();
        }
    }
}
