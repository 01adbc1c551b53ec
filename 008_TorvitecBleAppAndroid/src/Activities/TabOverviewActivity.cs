/*
 * Activity that hosts the fragments of a TabOverviewViewModel's child view models in a ViewPager
 * with tabs. On creation it restores the last reported page index and asks the view model to show
 * its children. Once that finishes, it sets tab icons from an attribute on each fragment type. It
 * also subscribes to the pager adapter's PrimaryItemSet so that a page change drives the lifecycle
 * calls: the page left gets disappearing, disappeared and visibility false, and the new page gets
 * visibility true and, if its fragment is attached, appearing and appeared. The tracked index is
 * saved with the instance state, and Back is routed to the view model's close command.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Android.Extensions;
using Torvitec.BleApp.Android.Presenters;
using Torvitec.BleApp.Android.Presenters.Attributes;
using Torvitec.BleApp.Core.ViewModels.TabOverview;
using Torvitec.Core.Input;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// Contains several views using the MVVM pattern that are hooked to one ViewModel that contains the child ViewModels.
    /// </summary>
    [MvxActivityPresentation]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "eu.torvitec.ast.telnotra.TabOverviewActivity")]
    [Activity(Theme = "@style/AppTheme", Exported = false, ScreenOrientation = ScreenOrientation.SensorPortrait, ParentActivity = typeof(ApplianceListActivity))]
    [Register("eu.torvitec.ast.telnotra.TabOverviewActivity")]
    public class TabOverviewActivity : BindingActivity<TabOverviewViewModel>
    {
        /// <summary>
        /// Sentinel meaning no page has been reported yet, so the first PrimaryItemSet has no
        /// previous view model to hide.
        /// </summary>
        private const int NoCurrentViewModel = -1;

        /// <summary>
        /// Position of the page last handled in OnPagerPrimaryItemSet; it is saved and restored
        /// across recreation.
        /// </summary>
        private int _currentViewModelIndex = NoCurrentViewModel;

        protected override int ContentLayout => Resource.Layout.activity_tab_overview;

        protected ViewPager Pager { get; set; }

        protected TabLayout Tabs { get; set; }

        public TabOverviewActivity()
        {

        }

        public TabOverviewActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnCreate(Bundle? bundle)
        {
            // Set before base.OnCreate so it is already in place while the base creation runs.
            HasToolbar = false;

            base.OnCreate(bundle);

            if (bundle != null)
            {
                // Restoring the index lets the first PrimaryItemSet after recreation compare
                // against the page shown before. A saved 2 with a new position 2 returns early, so
                // appearing calls are not repeated.
                _currentViewModelIndex = bundle.GetInt(nameof(_currentViewModelIndex));
            }

            // show child view models
            ViewModel.ShowChildViewModelsAsync().ContinueWith(_ =>
            {
                // The continuation is scheduled on the captured UI context and runs once
                // ShowChildViewModelsAsync completes, whether or not the task faulted.
                FixTabIcons();
            }, scheduler: TaskScheduler.FromCurrentSynchronizationContext());

            // Set right away from the view model's focus index, without waiting for the children
            // to be shown.
            Pager.CurrentItem = ViewModel.FocusedChildViewModelIndex;

            // Assumes the pager adapter is a CustomFragmentPagerAdapter.
            CustomFragmentPagerAdapter pageAdapter = (CustomFragmentPagerAdapter) Pager.Adapter;

            // The subscription is weak, so the adapter holds this activity's handler only weakly;
            // the handle is disposed in Dispose.
            _pageAdapterPrimaryItemSetSubscription = pageAdapter.WeakSubscribe<CustomFragmentPagerAdapter, ViewPager.PageSelectedEventArgs>(nameof(pageAdapter.PrimaryItemSet), OnPagerPrimaryItemSet);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Stored under the field's name, the same key OnCreate reads back.
            outState.PutInt(nameof(_currentViewModelIndex), _currentViewModelIndex);
            base.OnSaveInstanceState(outState);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the handle stops further PrimaryItemSet callbacks to this activity.
            _pageAdapterPrimaryItemSetSubscription?.Dispose();
            _pageAdapterPrimaryItemSetSubscription = null;

            base.Dispose(disposing);
        }

        private IDisposable? _pageAdapterPrimaryItemSetSubscription;

        /// <summary>
        /// The base Back handling is not called; closing is left to the view model's CloseCommand,
        /// and with no view model the press is ignored.
        /// </summary>
        public override void OnBackPressed()
        {
            TabOverviewViewModel? viewModel = ViewModel;

            if (viewModel == null)
            {
                return;
            }

            Commands.Dispatch(viewModel.CloseCommand, null);
        }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            Pager = SafeFindViewById<ViewPager>(Resource.Id.pager);
            Tabs = SafeFindViewById<TabLayout>(Resource.Id.tabs);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();
            MvxFluentBindingDescriptionSet<TabOverviewActivity, TabOverviewViewModel> bindings = this.CreateBindingSet<TabOverviewActivity, TabOverviewViewModel>(ViewModel);

            // Keeps the pager's current page bound to FocusedChildViewModelIndex.
            bindings.Bind(Pager).For(v => v.CurrentItem).To(vm => vm.FocusedChildViewModelIndex);

            bindings.Apply();
        }

        #region Private methods


        /// <summary>
        /// Unfortunately assigning an icon directly in the tab view does not work.
        /// </summary>
        private void FixTabIcons()
        {
            // Tab i is assumed to match fragmentsInfo[i]. If Tabs is null, the lifted comparison i
            // < null is false and the loop does not run.
            List<MvxViewPagerFragmentInfo> fragmentsInfo = ((CustomFragmentPagerAdapter) Pager.Adapter)!.FragmentsInfo;

            for (int i = 0; i < Tabs?.TabCount; i++)
            {
                Type tabType = fragmentsInfo[i].FragmentType;
                TranslatedTabLayoutPresentationAttribute? tabLayoutAttribute =
                    tabType.GetCustomAttribute<TranslatedTabLayoutPresentationAttribute>();

                // Only fragment types carrying TranslatedTabLayoutPresentationAttribute get an
                // icon; other tabs are left as they are.
                if (tabLayoutAttribute != null)
                {
                    Tabs?.GetTabAt(i)?.SetIcon(tabLayoutAttribute.IconResourceId);
                }
            }
        }

        /// <summary>
        /// Example: with the current index at 0 and e.Position at 1, the view model at 0 gets
        /// disappearing, disappeared and visibility false, and the keyboard is hidden. The view
        /// model at 1 gets visibility true, and the index becomes 1. When the same position is
        /// reported again, nothing happens.
        /// </summary>
        private void OnPagerPrimaryItemSet(object? sender, ViewPager.PageSelectedEventArgs e)
        {
            MvxCachingFragmentStatePagerAdapter pagerAdapter = (MvxCachingFragmentStatePagerAdapter) Pager.Adapter!;

            if (e.Position == _currentViewModelIndex)
            {
                return;
            }

            if (_currentViewModelIndex != NoCurrentViewModel)
            {
                IMvxViewModel? hiddenViewModel = pagerAdapter?.FragmentsInfo[_currentViewModelIndex].GetViewModel();

                if (hiddenViewModel != null)
                {
                    hiddenViewModel.ViewDisappearing();
                    hiddenViewModel.ViewDisappeared();

                    (hiddenViewModel as IViewModelVisibility)?.OnViewVisibleChanged(false);

                    // The keyboard is hidden only when there was a previous view model to hide.
                    HideKeyboard();
                }
            }

            MvxViewPagerFragmentInfo? currentView = pagerAdapter?.FragmentsInfo[e.Position];

            IMvxViewModel? shownViewModel = currentView?.GetViewModel();

            (shownViewModel as IViewModelVisibility)?.OnViewVisibleChanged(true);

            // Appearing and appeared run only if a fragment with this page's tag is already in the
            // fragment manager; otherwise only the visibility flag is set.
            if (SupportFragmentManager.FindFragmentByTag(currentView?.Tag) != null && shownViewModel != null)
            {
                shownViewModel.ViewAppearing();
                shownViewModel.ViewAppeared();
            }

            // Recorded last, so the next call treats this page as the one being hidden.
            _currentViewModelIndex = e.Position;
        }

        private void HideKeyboard()
        {
            InputMethodManager? manager = (InputMethodManager?) GetSystemService(InputMethodService);
            // Uses the focused view's window token; with no focused view the token is null.
            manager?.HideSoftInputFromWindow(CurrentFocus?.WindowToken, HideSoftInputFlags.None);
        }

        #endregion
    }
}
