/*
 * Extends the MvvmCross Android presenter so that, after a fragment is shown or popped,
 * subscribers to AfterNavigate or AfterClose receive navigation arguments carrying that fragment's
 * view model. Each event fires only after the base presenter has finished handling the fragment.
 * To close an activity, it first searches ApplicationLifecycle.LivingActivities for one bound to
 * the given view model and finishes it, falling back to the base presenter otherwise.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Torvitec.App.Android.Platform;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace Torvitec.App.Android.Presenters
{
	public class AppCompatViewPresenter : MvxAndroidViewPresenter, IFragmentNavigationEventEmitting
	{
		public event EventHandler<MvxNavigateEventArgs> AfterNavigate;

		public event EventHandler<MvxNavigateEventArgs> AfterClose;

		public AppCompatViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
			: base(androidViewAssemblies)
		{
		}

		protected override void OnFragmentChanged(FragmentTransaction fragmentTransaction, Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
		{
			base.OnFragmentChanged(fragmentTransaction, fragment, attribute, request);

			AfterNavigate?.Invoke(this, MvxNavigateEventArgsForFragment(fragment, NavigationMode.Show));
		}

		protected override void OnFragmentPopped(FragmentTransaction fragmentTransaction, Fragment fragment, MvxFragmentPresentationAttribute attribute)
		{
			base.OnFragmentPopped(fragmentTransaction, fragment, attribute);

			AfterClose?.Invoke(this, MvxNavigateEventArgsForFragment(fragment, NavigationMode.Close));
		}

		private static MvxNavigateEventArgs MvxNavigateEventArgsForFragment(Fragment fragment, NavigationMode mode)
		{
			// A fragment that is not an IMvxFragmentView yields a null view model, so the event
			// arguments carry null.
			var viewModel = (fragment as IMvxFragmentView)?.ViewModel;

			return new MvxNavigateEventArgs(viewModel, mode);
		}

		protected override Task<bool> CloseActivity(IMvxViewModel viewModel, MvxActivityPresentationAttribute attribute)
		{
			foreach (var activity in ApplicationLifecycle.LivingActivities)
			{
				// The view model is matched with ==, and only the first matching activity is
				// finished.
				if (activity is IMvxView activityView && activityView.ViewModel == viewModel)
				{
					activity.Finish();
					// Reporting success here skips the base close logic for a matched activity.
					return Task.FromResult(true);
				}
			}

			return base.CloseActivity(viewModel, attribute);
		}
	}
}
