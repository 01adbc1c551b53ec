/*
 * Gives view models a base that hands loading to a LoadStateMachine and exposes that machine to
 * views. Subclasses override LoadContent and FormatContentLoadFailureMessage. The machine calls
 * these through delegates wired in the constructor, and calls OnContentLoaded after a result.
 * Visibility changes and disposal are forwarded so the current state can start, restart or cancel
 * a load. After a load that was neither the first nor cut off by the page disappearing, a reloaded
 * toast is shown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BlueControl.Core.ViewModels;
using Torvitec.Core;
using MvvmCross.Logging;
using System.Windows.Input;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Localization;

namespace Torvitec.BlueControl.Core.Loading
{
    public abstract class ContentLoadingViewModel<TContext> : BaseConnectionAwareViewModel<TContext>, IViewVisibilityAware
        where TContext : class, IConnectionAwareContext
    {
        private readonly IUserDialogs _userDialogs;

        // only the state machine should know about the underlying state nodes, other classes should only use the exposed properties and commands
        private readonly LoadStateMachine _stateMachine;

        /// <summary>
        /// Called by LoadFailureState with the exception the load threw; the returned text becomes
        /// the machine's FailureMessage.
        /// </summary>
        protected abstract string FormatContentLoadFailureMessage(Exception ex);

        protected ContentLoadingViewModel(IMvxLogProvider logProvider, IUserDialogs userDialogs)
        {
            Guard.NotNull(logProvider, nameof(logProvider));
            Guard.NotNull(userDialogs, nameof(userDialogs));

            _userDialogs = userDialogs;

            // Virtual methods are passed here as delegates, so subclass overrides are what run
            // later; nothing runs during construction.
            _stateMachine = new LoadStateMachine(ContentLoader,
                OnContentLoaded,
                FormatContentLoadFailureMessage,
                logProvider.GetLogFor(this));
        }

        public ILoadStateMachine State => _stateMachine;

        public ICommand LoadContentCommand => _stateMachine.LoadContentCommand;

        /// <summary>
        /// An exception from LoadContent propagates to LoadingState, which moves to LoadFailure, so
        /// a failed load shows no toast.
        /// </summary>
        private async Task<LoadResult> ContentLoader(LoadIntent loadIntent, object parameter, CancellationToken pageDisappearingCancellationToken)
        {
            var result = await LoadContent(loadIntent, parameter, pageDisappearingCancellationToken).ConfigureAwait(false);

            if (ShouldDisplayReloadedToast(loadIntent, parameter, pageDisappearingCancellationToken))
            {
                DisplayReloadedToast(loadIntent, parameter);
            }

            return result;
        }

        [Obsolete("Override LoadContent(LoadIntent loadIntent, object parameter, CancellationToken pageDisappearingCancellationToken) instead")]
        protected virtual Task<LoadResult> LoadContent(CancellationToken pageDisappearingCancellationToken)
        {
            throw new NotImplementedException("Implement either LoadContent(CancellationToken) or LoadContent(LoadIntent, CancellationToken)");
        }

        /// <summary>
        /// The default forwards to the obsolete overload, which throws, so a subclass must override
        /// one of the two.
        /// </summary>
        protected virtual Task<LoadResult> LoadContent(LoadIntent loadIntent, object parameter, CancellationToken pageDisappearingCancellationToken) 
            => LoadContent(pageDisappearingCancellationToken);

        protected virtual void OnContentLoaded(LoadResult result)
        {
        }

        /// <summary>
        /// For example, a reload after FullyLoaded gets HadFullContent and shows a toast, while the
        /// first load or a load whose page disappeared shows none. Reloads after a failure or a
        /// cancellation also arrive as Initial, so they show no toast either.
        /// </summary>
        protected virtual bool ShouldDisplayReloadedToast(LoadIntent loadIntent, object parameter,
            CancellationToken pageDisappearingCancellationToken)
            => loadIntent != LoadIntent.Initial && !pageDisappearingCancellationToken.IsCancellationRequested;

        protected virtual void DisplayReloadedToast(LoadIntent loadIntent, object parameter)
        {
            _userDialogs.Toast(Strings.ServiceAndMaintenanceReloaded);
        }

        public void OnViewVisibleChanged(bool isVisible)
        {
            _stateMachine.OnViewVisibleChanged(isVisible);
        }

        /// <summary>
        /// Read by LoadedState when the view reappears; it defaults to true, so loaded content
        /// reloads on every return.
        /// </summary>
        protected bool ReloadOnReappear
        {
            get => _stateMachine.ReloadOnReappear;
            set => _stateMachine.ReloadOnReappear = value;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposal is treated as the view going invisible, which cancels a running load's
            // token before the base class disposes.
            OnViewVisibleChanged(false);
            base.Dispose(disposing);
        }
    }
}
