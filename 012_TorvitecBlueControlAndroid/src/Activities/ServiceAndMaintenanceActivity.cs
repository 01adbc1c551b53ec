/*
 * Hosts a tabbed pager of child view models with no toolbar. On create it asks the view model to
 * show its children and then sets tab icons from attributes on the fragment types. The pager
 * position is bound to FocusedChildViewModelIndex. A weak subscription to the adapter's
 * PrimaryItemSet calls the disappear and appear lifecycle methods on child view models when the
 * page changes. The last handled page is tracked in _currentViewModelIndex, which is also saved
 * and restored across recreation.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Android.Extensions;
using Torvitec.BlueControl.Android.Presenters;
using Torvitec.BlueControl.Android.Presenters.Attributes;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.ViewModels;
using Torvitec.Core.Input;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.WeakSubscription;
using Views = Android.Views;

namespace Torvitec.BlueControl.Android.Activities
{
    [MvxActivityPresentation, Activity(Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [Register("eu.obratix.customers.torvitec.bluecontrol.ServiceAndMaintenanceActivity")]
    public class ServiceAndMaintenanceActivity : BindingActivity<ServiceAndMaintenanceViewModel>
    {
        protected override int ContentLayout => Resource.Layout.activity_service_and_maintenance;

        protected ViewPager Pager { get; set; }
        protected TabLayout Tabs { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            HasToolbar = false;

            base.OnCreate(bundle);

            // Restoring the index means that a PrimaryItemSet for the same page after recreation
            // returns early instead of raising appear calls again.
            if (bundle != null)
                _currentViewModelIndex = bundle.GetInt(ExtraCurrentViewModelIndex);

            // The continuation runs on the current synchronization context, so FixTabIcons touches
            // the TabLayout on the UI thread. Because no continuation options are given, it runs
            // however the task ends.
            ViewModel.ShowChildViewModelsAsync().ContinueWith(_ => FixTabIcons(), TaskScheduler.FromCurrentSynchronizationContext());

            Pager.CurrentItem = ViewModel.FocusedChildViewModelIndex;

            var adapter = (CustomFragmentPagerAdapter)Pager.Adapter;
            // The subscription is weak so the adapter does not keep the activity alive; Dispose
            // releases it.
            _pageAdapterPrimaryItemSetSubscription = adapter.WeakSubscribe<CustomFragmentPagerAdapter, ViewPager.PageSelectedEventArgs>(nameof(CustomFragmentPagerAdapter.PrimaryItemSet), OnPagerPrimaryItemSet);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutInt(ExtraCurrentViewModelIndex, _currentViewModelIndex);
            base.OnSaveInstanceState(outState);
        }

        protected override void Dispose(bool disposing)
        {
            _pageAdapterPrimaryItemSetSubscription?.Dispose();
            _pageAdapterPrimaryItemSetSubscription = null;

            base.Dispose(disposing);
        }

        public override void OnBackPressed()
        {
            // The base method is not called; back navigation dispatches the disconnect command
            // instead.
            Commands.Dispatch(ViewModel.DisconnectCommand, null);
        }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            Pager = SafeFindViewById<ViewPager>(Resource.Id.viewPager);
            Tabs = SafeFindViewById<TabLayout>(Resource.Id.tabs);
        }

        // ReSharper disable once AccessToDisposedClosure
        protected override void CreateBindings()
        {
            base.CreateBindings();

            var set = this.CreateBindingSet<ServiceAndMaintenanceActivity, ServiceAndMaintenanceViewModel>(ViewModel);
            set.Bind(Pager).For(v => v.CurrentItem).To(vm => vm.FocusedChildViewModelIndex);
            set.Apply();
        }

        private void FixTabIcons()
        {
            var adapter = (CustomFragmentPagerAdapter)Pager.Adapter;
            var fragments = adapter.FragmentsInfo;

            // FragmentsInfo is indexed by tab position, so the tabs and the fragment list must
            // line up one to one.
            for (var i = 0; i < Tabs.TabCount; ++i)
            {
                // Tabs whose fragment type lacks the attribute keep their current icon.
                var attribute = fragments[i].FragmentType.GetCustomAttribute<TranslatedTabLayoutPresentationAttribute>();
                if (attribute != null)
                    Tabs.GetTabAt(i).SetIcon(attribute.IconResourceId);
            }
        }

        private void OnPagerPrimaryItemSet(object sender, ViewPager.PageSelectedEventArgs e)
        {
            var adapter = (MvxCachingFragmentStatePagerAdapter)Pager.Adapter;

            var position = e.Position;
            // A repeated PrimaryItemSet for the same page is ignored, so the lifecycle calls fire
            // once per actual page change.
            if (position == _currentViewModelIndex)
                return;

            // Raise ViewDisappearing and ViewDisappeared of current InnerViewModel
            if (_currentViewModelIndex != NoCurrentViewModel)
            {
                // For example, moving from page 0 to page 2 gives page 0's view model
                // ViewDisappearing, ViewDisappeared and visibility false, and hides the keyboard.
                // Page 2's view model then gets visibility true, and also appear calls if its
                // fragment is found by tag. The stored index becomes 2.
                var currentViewModel = adapter.FragmentsInfo[_currentViewModelIndex].GetViewModel();
                if (currentViewModel != null)
                {
                    currentViewModel.ViewDisappearing();
                    currentViewModel.ViewDisappeared();

                    (currentViewModel as IViewVisibilityAware)?.OnViewVisibleChanged(false);

                    HideKeyboard();
                }
            }

            // Raise ViewAppearing and ViewAppeared of the new InnerViewModel
            var fragmentInfo = adapter.FragmentsInfo[position];
            var viewModel = fragmentInfo.GetViewModel();

            (viewModel as IViewVisibilityAware)?.OnViewVisibleChanged(true);

            // Visibility is reported even before the fragment is attached; the appear calls
            // additionally require the fragment to be found by tag.
            if (SupportFragmentManager.FindFragmentByTag(fragmentInfo.Tag) != null && viewModel != null)
            {
                viewModel.ViewAppearing();
                viewModel.ViewAppeared();
            }

            // Remember current position
            _currentViewModelIndex = e.Position;
        }

        private void HideKeyboard()
        {
            var inputMethodManager = (global::Android.Views.InputMethods.InputMethodManager)GetSystemService(InputMethodService);
            // CurrentFocus is null when nothing has focus, and a null token is then passed.
            inputMethodManager.HideSoftInputFromWindow(CurrentFocus?.WindowToken, 0);
        }

        private int _currentViewModelIndex = NoCurrentViewModel;
        private IDisposable _pageAdapterPrimaryItemSetSubscription;

        /// <summary>
        /// Marks that no page has been handled yet, so the first page change skips the disappear
        /// calls.
        /// </summary>
        private const int NoCurrentViewModel = -1;
        private const string ExtraCurrentViewModelIndex = "_currentViewModelIndex";
    }
}
