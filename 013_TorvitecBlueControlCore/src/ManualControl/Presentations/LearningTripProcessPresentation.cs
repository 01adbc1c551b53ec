/*
 * Controls what the UI shows while a learning-trip step runs and how it is taken down. Callers
 * invoke ShowAsync, and disposing hides the view once; any later dispose does nothing. One variant
 * shows a loading dialog, the other navigates to a menu and back again on hide.
 */
using Acr.UserDialogs;
using Torvitec.App.Core.Disposables;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.Core;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Navigation;
using Torvitec.App.Core.BlueConnect.Api.Model;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.ManualControl.Presentations
{
	public abstract class LearningTripProcessPresentation : SafeAsyncDisposable
	{
		/// <summary>
		/// Prevents hiding twice when disposed more than once.
		/// </summary>
		private bool _disposed = false;

		public abstract Task ShowAsync();
		protected abstract Task HideAsync();

		protected override Task DisposeAsync(bool disposing)
		{
			if (_disposed)
			{
				return Task.CompletedTask;
			}

			_disposed = true;
			return HideAsync();
		}
	}

	public class LoadingDialogPresentation : LearningTripProcessPresentation
	{
		private readonly IUserDialogs _userDialogs;

		public LoadingDialogPresentation(IUserDialogs userDialogs)
		{
			Guard.NotNull(userDialogs, nameof(userDialogs));

			_userDialogs = userDialogs;
		}

		public override Task ShowAsync()
		{
			_userDialogs.ShowLoading(Strings.MenuManualControlWaiting);
			return Task.CompletedTask;
		}

		protected override Task HideAsync()
		{
			_userDialogs.HideLoading();
			return Task.CompletedTask;
		}
	}

	/// <summary>
	/// Shows the menu at a given index during the step and navigates back from it when hidden.
	/// </summary>
	public class ManualInputPresentation : LearningTripProcessPresentation
	{
		private readonly IMenuWorkingContext _context;
		private readonly MenuIndex _index;
		private MenuBaseViewModel _viewModel;

		public ManualInputPresentation(IMenuWorkingContext context, MenuIndex index)
		{
			Guard.NotNull(context, nameof(context));

			_context = context;
			_index = index;
		}

		public override async Task ShowAsync()
		{
			// The view model is kept so HideAsync navigates back from exactly this menu.
			MenuBaseViewModel viewModel = await _context.NavigateTo(_index, PresentationMode).ConfigureAwait(false);
			_viewModel = viewModel;
		}

		protected override async Task HideAsync()
		{
			await _context.NavigateNext(_viewModel, NavigationMode.Back).ConfigureAwait(false);

			// Hiding completes only one second after the back navigation.
			await Task.Delay(1000).ConfigureAwait(false);
		}

		/// <summary>
		/// Uses the default mode when the concept has a ManualInputMenu at this index, otherwise
		/// the dedicated manual-input mode.
		/// </summary>
		private MenuPresentationMode PresentationMode
		{
			get
			{
				bool isRegularMenu = _context.Lifecycle.MenuConcept.MenuAtIndex<ManualInputMenu>(_index) != null;
				if (isRegularMenu)
				{
					// Hijack current menu view (e.g. for "Start-Sequence selection" menu)
					return MenuPresentationMode.Default;
				}

				return MenuPresentationMode.ManualInput;
			}
		}
	}
}
