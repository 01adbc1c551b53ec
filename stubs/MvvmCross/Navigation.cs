// Stands in for MvvmCross (core): MvvmCross.Navigation, the navigation service. It builds and
// prepares the view model, hands the request to the view dispatcher (and so to the registered
// view presenter), and for view models with a result waits until they are closed with one.
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Navigation.EventArguments
{
    public enum NavigationMode
    {
        Show,
        Close
    }

    public interface IMvxNavigateEventArgs
    {
        IMvxViewModel ViewModel { get; }
        NavigationMode Mode { get; }
        bool Cancel { get; set; }
        CancellationToken CancellationToken { get; }
    }

    public class MvxNavigateEventArgs : EventArgs, IMvxNavigateEventArgs
    {
        public MvxNavigateEventArgs(IMvxViewModel viewModel, NavigationMode mode, CancellationToken cancellationToken = default)
        {
            ViewModel = viewModel;
            Mode = mode;
            CancellationToken = cancellationToken;
        }

        public IMvxViewModel ViewModel { get; set; }
        public NavigationMode Mode { get; }
        public bool Cancel { get; set; }
        public CancellationToken CancellationToken { get; }
    }
}

namespace MvvmCross.Navigation
{
    /// <summary>
    /// MvvmCross also declares navigation by path on this interface; here it exists only on
    /// MvxNavigationService, so callers holding the interface cannot reach it.
    /// </summary>
    public interface IMvxNavigationService
    {
        event EventHandler<IMvxNavigateEventArgs> WillNavigate;
        event EventHandler<IMvxNavigateEventArgs> DidNavigate;
        event EventHandler<IMvxNavigateEventArgs> WillClose;
        event EventHandler<IMvxNavigateEventArgs> DidClose;

        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>;
        Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModelResult<TResult>;
        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>;
        Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<TResult> Navigate<TParameter, TResult>(IMvxViewModel<TParameter, TResult> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default);
        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxIoCProvider _iocProvider;

        public MvxNavigationService(IMvxViewModelLoader viewModelLoader, IMvxViewDispatcher viewDispatcher, IMvxIoCProvider iocProvider)
        {
            ViewModelLoader = viewModelLoader;
            ViewDispatcher = viewDispatcher;
            _iocProvider = iocProvider;
        }

        public event EventHandler<IMvxNavigateEventArgs> WillNavigate;
        public event EventHandler<IMvxNavigateEventArgs> DidNavigate;
        public event EventHandler<IMvxNavigateEventArgs> WillClose;
        public event EventHandler<IMvxNavigateEventArgs> DidClose;

        protected IMvxViewModelLoader ViewModelLoader { get; }
        protected IMvxViewDispatcher ViewDispatcher { get; }

        /// <summary>
        /// View models are built through the locator taken from the container on each use, and
        /// ViewModelLoader goes unused in this stub, whereas MvvmCross loads and reloads them
        /// through its IMvxViewModelLoader.
        /// </summary>
        protected IMvxViewModelLocator Locator
            => (_iocProvider ?? Mvx.IoCProvider).Resolve<IMvxViewModelLocatorCollection>().FindViewModelLocator();

        /// <summary>No route table is kept here, so a path finds no view model to show.</summary>
        public Task<bool> Navigate(string path, IMvxBundle presentationBundle = null)
        {
            IMvxLogProvider logProvider = null;
            (_iocProvider ?? Mvx.IoCProvider)?.TryResolve(out logProvider);
            logProvider?.GetLogFor<MvxNavigationService>().Warn("No route registered for path {0}", path);
            return Task.FromResult(false);
        }

        public Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel
            => Navigate(typeof(TViewModel), presentationBundle, cancellationToken);

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>
            => Navigate(typeof(TViewModel), param, presentationBundle, cancellationToken);

        public async Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModelResult<TResult>
        {
            var request = new MvxViewModelInstanceRequest(typeof(TViewModel));
            return await ShowForResult<TResult>(request, args => (IMvxViewModelResult<TResult>)Locator.Load(typeof(TViewModel), null, null, args),
                presentationBundle, cancellationToken).ConfigureAwait(false);
        }

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var request = new MvxViewModelInstanceRequest(typeof(TViewModel));
            return await ShowForResult<TResult>(request, args => (IMvxViewModelResult<TResult>)Locator.Load(typeof(TViewModel), param, null, null, args),
                presentationBundle, cancellationToken).ConfigureAwait(false);
        }

        public Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            => Show(new MvxViewModelInstanceRequest(viewModelType), args => Locator.Load(viewModelType, null, null, args),
                presentationBundle, cancellationToken);

        public Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            => Show(new MvxViewModelInstanceRequest(viewModelType), args => Locator.Load(viewModelType, param, null, null, args),
                presentationBundle, cancellationToken);

        public Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            => Show(new MvxViewModelInstanceRequest(viewModel), args => Locator.Reload(viewModel, null, null, args),
                presentationBundle, cancellationToken);

        public Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            => Show(new MvxViewModelInstanceRequest(viewModel), args => Locator.Reload(viewModel, param, null, null, args),
                presentationBundle, cancellationToken);

        public Task<TResult> Navigate<TParameter, TResult>(IMvxViewModel<TParameter, TResult> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            => ShowForResult<TResult>(new MvxViewModelInstanceRequest(viewModel),
                args => (IMvxViewModelResult<TResult>)Locator.Reload(viewModel, param, null, null, args), presentationBundle, cancellationToken);

        /// <summary>
        /// Prepares the view model, shows it and waits for its initialization. False when a
        /// WillNavigate handler cancelled or the presenter could not show it.
        /// </summary>
        private async Task<bool> Show(MvxViewModelInstanceRequest request, Func<IMvxNavigateEventArgs, IMvxViewModel> prepare,
            IMvxBundle presentationBundle, CancellationToken cancellationToken, Action<IMvxViewModel> beforeShow = null)
        {
            request.PresentationValues = presentationBundle?.Data;
            var args = new MvxNavigateEventArgs(request.ViewModelInstance, NavigationMode.Show, cancellationToken);
            WillNavigate?.Invoke(this, args);
            if (args.Cancel || cancellationToken.IsCancellationRequested)
                return false;

            var viewModel = prepare(args);
            request.ViewModelInstance = viewModel;
            args.ViewModel = viewModel;
            beforeShow?.Invoke(viewModel);

            if (!await ViewDispatcher.ShowViewModel(request).ConfigureAwait(false))
                return false;
            if (viewModel.InitializeTask?.Task != null)
                await viewModel.InitializeTask.Task.ConfigureAwait(false);

            DidNavigate?.Invoke(this, args);
            return true;
        }

        /// <summary>Shows the view model and gives back what it is closed with; a cancelled wait throws.</summary>
        private async Task<TResult> ShowForResult<TResult>(MvxViewModelInstanceRequest request, Func<IMvxNavigateEventArgs, IMvxViewModelResult<TResult>> prepare,
            IMvxBundle presentationBundle, CancellationToken cancellationToken)
        {
            var completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            using var registration = cancellationToken.Register(() => completion.TrySetCanceled(cancellationToken));

            var shown = await Show(request, prepare, presentationBundle, cancellationToken,
                viewModel => ((IMvxViewModelResult<TResult>)viewModel).CloseCompletionSource = completion).ConfigureAwait(false);
            if (!shown)
                return default;

            return (TResult)await completion.Task.ConfigureAwait(false);
        }

        public Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default)
            => ViewDispatcher.ChangePresentation(hint);

        public async Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
        {
            var args = new MvxNavigateEventArgs(viewModel, NavigationMode.Close, cancellationToken);
            WillClose?.Invoke(this, args);
            if (args.Cancel)
                return false;

            var closed = await ViewDispatcher.ChangePresentation(new MvxClosePresentationHint(viewModel)).ConfigureAwait(false);
            DidClose?.Invoke(this, args);
            return closed;
        }

        /// <summary>The waiter gets the result once the view is closed; if it is not closed, the wait goes on.</summary>
        public async Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
        {
            var completion = viewModel.CloseCompletionSource;
            viewModel.CloseCompletionSource = null;

            var closed = await Close(viewModel, cancellationToken).ConfigureAwait(false);
            if (closed)
                completion?.TrySetResult(result);
            else
                viewModel.CloseCompletionSource = completion;
            return closed;
        }
    }
}
