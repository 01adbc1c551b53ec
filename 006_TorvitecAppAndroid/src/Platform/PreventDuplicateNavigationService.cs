/*
 * Wraps an MvvmCross navigation service so that a view model type takes part in one navigation at
 * a time, and adds navigations that wait for a result. Every Navigate overload goes through
 * NavigateOnce, which claims the type in a shared set and frees it when the navigation task ends;
 * a second call for a claimed type returns default at once. Result navigations keep that claim
 * until the view model closes: NavigateForResult hands the view model a completion source, also
 * stored per type, and awaits it, while Close or NotifyClose complete it. Presentation changes and
 * plain closes pass straight through.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.App.Core.Navigation;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using TorvitecViewModels = Torvitec.App.Core.ViewModels.MvvmCross;

namespace Torvitec.App.Android.Platform
{
	/// <summary>
	/// Wraps the navigation service so that one view model type is not opened twice at once: a
	/// navigation to a type whose navigation is still running (for a result: until it closes) is
	/// dropped. It also gives the results of the app's own result view models.
	/// </summary>
	public sealed class PreventDuplicateNavigationService : IMvxExtendedNavigationService
	{
		private readonly IMvxNavigationService _navigationService;
		private readonly IMvxViewDispatcher _viewDispatcher;
		private readonly IMvxViewModelLoader _viewModelLoader;
		private readonly ILogger _logger;

		/// <summary>
		/// Types with a navigation in flight; a type leaves the set when the navigation task for it
		/// completes, fails or is cancelled.
		/// </summary>
		private readonly HashSet<Type> _runningNavigations = new HashSet<Type>();
		/// <summary>
		/// The pending result source per view model type; a later result navigation of the same
		/// type overwrites the entry, which is why removals check that the entry is still their own
		/// source.
		/// </summary>
		private readonly Dictionary<Type, TaskCompletionSource<object>> _closeCompletionSources = new Dictionary<Type, TaskCompletionSource<object>>();

		public PreventDuplicateNavigationService(IMvxNavigationService navigationService, IMvxViewDispatcher viewDispatcher, IMvxViewModelLoader viewModelLoader, ILogger logger)
		{
			_navigationService = navigationService;
			_viewDispatcher = viewDispatcher;
			_viewModelLoader = viewModelLoader;
			_logger = logger;
		}

		public event EventHandler<IMvxNavigateEventArgs> WillNavigate { add => _navigationService.WillNavigate += value; remove => _navigationService.WillNavigate -= value; }
		public event EventHandler<IMvxNavigateEventArgs> DidNavigate { add => _navigationService.DidNavigate += value; remove => _navigationService.DidNavigate -= value; }
		public event EventHandler<IMvxNavigateEventArgs> WillClose { add => _navigationService.WillClose += value; remove => _navigationService.WillClose -= value; }
		public event EventHandler<IMvxNavigateEventArgs> DidClose { add => _navigationService.DidClose += value; remove => _navigationService.DidClose -= value; }

		private async Task<T> NavigateOnce<T>(Type viewModelType, Func<Task<T>> navigate)
		{
			lock (_runningNavigations)
			{
				// HashSet.Add returns false when the type is already there, so the duplicate test
				// and the claim happen in one step under the lock.
				if (!_runningNavigations.Add(viewModelType))
				{
					_logger?.LogWarning("Navigation to {0} is already running; the second one is dropped", viewModelType.Name);
					// A dropped call gets default: false for the bool overloads, null or zero for
					// result overloads, the same as a navigation that was refused.
					return default;
				}
			}

			try
			{
				return await navigate().ConfigureAwait(false);
			}
			finally
			{
				// Runs whether the navigation returns or throws, so a failing navigation does not
				// leave its type blocked.
				lock (_runningNavigations)
					_runningNavigations.Remove(viewModelType);
			}
		}

		public Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TViewModel : IMvxViewModel
			=> NavigateOnce(typeof(TViewModel), () => _navigationService.Navigate<TViewModel>(presentationBundle, cancellationToken));

		public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TViewModel : IMvxViewModel<TParameter>
			=> NavigateOnce(typeof(TViewModel), () => _navigationService.Navigate<TViewModel, TParameter>(param, presentationBundle, cancellationToken));

		/// <summary>
		/// Explicit implementation, because the public Navigate&lt;TViewModel, TResult&gt; below
		/// has the same name and type parameter count and differs only in constraints, which C#
		/// does not allow as overloads.
		/// </summary>
		Task<TResult> IMvxNavigationService.Navigate<TViewModel, TResult>(IMvxBundle presentationBundle, CancellationToken cancellationToken)
			=> NavigateOnce(typeof(TViewModel), () => _navigationService.Navigate<TViewModel, TResult>(presentationBundle, cancellationToken));

		Task<TResult> IMvxNavigationService.Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle, CancellationToken cancellationToken)
			=> NavigateOnce(typeof(TViewModel), () => _navigationService.Navigate<TViewModel, TParameter, TResult>(param, presentationBundle, cancellationToken));

		public Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			=> NavigateOnce(viewModelType, () => _navigationService.Navigate(viewModelType, presentationBundle, cancellationToken));

		public Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			=> NavigateOnce(viewModelType, () => _navigationService.Navigate(viewModelType, param, presentationBundle, cancellationToken));

		/// <summary>
		/// Keyed by the runtime type of the instance, so an instance navigation and a generic
		/// navigation of the same class block each other.
		/// </summary>
		public Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			=> NavigateOnce(viewModel.GetType(), () => _navigationService.Navigate(viewModel, presentationBundle, cancellationToken));

		public Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			=> NavigateOnce(viewModel.GetType(), () => _navigationService.Navigate(viewModel, param, presentationBundle, cancellationToken));

		public Task<TResult> Navigate<TParameter, TResult>(MvvmCross.ViewModels.IMvxViewModel<TParameter, TResult> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			=> NavigateOnce(viewModel.GetType(), () => _navigationService.Navigate(viewModel, param, presentationBundle, cancellationToken));

		public Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default)
			=> _navigationService.ChangePresentation(hint, cancellationToken);

		public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
			=> _navigationService.Close(viewModel, cancellationToken);

		public Task<bool> Close<TResult>(MvvmCross.ViewModels.IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
			=> _navigationService.Close(viewModel, result, cancellationToken);

		#region IMvxExtendedNavigationService

		/// <summary>
		/// The view of the given type is gone: whoever waits for its result gets none (null).
		/// </summary>
		public void NotifyClose(Type viewModelType)
		{
			TaskCompletionSource<object> completion;
			lock (_closeCompletionSources)
			{
				// Nothing is pending when no result navigation stored a source for the type or a
				// close already took it; then there is nothing to complete.
				if (!_closeCompletionSources.Remove(viewModelType, out completion))
					return;
			}

			// Completed outside the lock; null fails the TResult pattern in NavigateForResult, so
			// the waiter gets default.
			completion.TrySetResult(null);
		}

		public async Task<bool> Close<TResult>(TorvitecViewModels.IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
		{
			// The source is detached before closing, so while the close runs the view model holds
			// none; if the close fails it is put back below so a later close can still deliver the
			// result.
			var completion = viewModel.CloseCompletionSource;
			viewModel.CloseCompletionSource = null;

			var closed = await _navigationService.Close(viewModel, cancellationToken).ConfigureAwait(false);
			if (closed)
			{
				lock (_closeCompletionSources)
				{
					// Only its own entry is removed: if a newer navigation of the same type
					// already stored another source, that entry stays for its waiter.
					if (_closeCompletionSources.TryGetValue(viewModel.GetType(), out var registered) && registered == completion)
						_closeCompletionSources.Remove(viewModel.GetType());
				}

				// A view model shown some other way has no source, so nothing is completed, and
				// the close outcome is still returned.
				completion?.TrySetResult(result);
			}
			else
			{
				viewModel.CloseCompletionSource = completion;
			}

			return closed;
		}

		/// <summary>
		/// The view model is built through the IoC container first, so the source is attached
		/// before the inner service shows that very instance.
		/// </summary>
		public Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TViewModel : TorvitecViewModels.IMvxViewModelResult<TResult> where TResult : class
			=> NavigateOnce(typeof(TViewModel), () => NavigateForResult<TResult>((TorvitecViewModels.IMvxViewModelResult<TResult>)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel)),
				viewModel => _navigationService.Navigate(viewModel, presentationBundle, cancellationToken), cancellationToken));

		/// <summary>
		/// The cast picks the inner overload that passes the parameter; the lambda ignores its
		/// argument, since it is the same instance the caller gave.
		/// </summary>
		public Task<TResult> NavigateWithParamAndResult<TParameter, TResult>(TorvitecViewModels.IMvxViewModel<TParameter, TResult> viewModel, TParameter param,
			IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TResult : class
			=> NavigateOnce(viewModel.GetType(), () => NavigateForResult<TResult>(viewModel,
				_ => _navigationService.Navigate((IMvxViewModel<TParameter>)viewModel, param, presentationBundle, cancellationToken), cancellationToken));

		public Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TViewModel : TorvitecViewModels.IMvxViewModel<TParameter, TResult>
			=> NavigateOnce(typeof(TViewModel), () => NavigateForResult<TResult>((TViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel)),
				viewModel => _navigationService.Navigate((IMvxViewModel<TParameter>)viewModel, param, presentationBundle, cancellationToken), cancellationToken));

		/// <summary>
		/// Shows the view model with a fresh close completion source and gives back what it is
		/// closed with; default when it was not shown, closed without a result or destroyed.
		/// </summary>
		private async Task<TResult> NavigateForResult<TResult>(TorvitecViewModels.IMvxViewModelResult<TResult> viewModel,
			Func<TorvitecViewModels.IMvxViewModelResult<TResult>, Task<bool>> show, CancellationToken cancellationToken)
		{
			// Asynchronous continuations keep the caller awaiting the result from running inline
			// inside Close, NotifyClose or the cancellation callback.
			var completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
			// Cancelling the token cancels the wait; the registration is disposed when the method
			// returns, whichever way it returns.
			using var registration = cancellationToken.Register(() => completion.TrySetCanceled(cancellationToken));

			viewModel.CloseCompletionSource = completion;
			lock (_closeCompletionSources)
				_closeCompletionSources[viewModel.GetType()] = completion;

			// A false from show means the view model was not shown, so its source is withdrawn
			// rather than waited for.
			if (!await show(viewModel).ConfigureAwait(false))
			{
				lock (_closeCompletionSources)
				{
					if (_closeCompletionSources.TryGetValue(viewModel.GetType(), out var registered) && registered == completion)
						_closeCompletionSources.Remove(viewModel.GetType());
				}

				return default;
			}

			try
			{
				// The source holds object: a value of type TResult comes back as it is, while
				// null, as NotifyClose sets, or a value of another type gives default.
				return await completion.Task.ConfigureAwait(false) is TResult result ? result : default;
			}
			catch (OperationCanceledException)
			{
				// The view was destroyed while its result was awaited (MvxViewModelResult.ViewDestroy).
				return default;
			}
		}

		#endregion
	}
}
