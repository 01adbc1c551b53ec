/*
 * Extends the AppCompat presenter with custom view-pager hosting, pop-to-view-model navigation and
 * extra activity-closing rules. The constructor registers PopToViewModel for
 * MvxPopPresentationHint, so a pop hint finishes back-stack activities until it reaches the wanted
 * view model. ShowViewPagerFragment finds the ViewPager in a host fragment or the current activity
 * and adds pages to a CustomFragmentPagerAdapter; when another host activity must open first, it
 * parks the request in PendingRequest. CloseActivity finishes cancel-capable and
 * combined-view-model activities before falling back to the base behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using AndroidX.ViewPager.Widget;
using AndroidX.Fragment.App;
using Torvitec.App.Android.Platform;
using Torvitec.App.Android.Presenters;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Android.Extensions;
using Torvitec.BlueControl.Core;
using Torvitec.BlueControl.Core.Navigation;
using Torvitec.BlueControl.Core.ViewModels;
using MvvmCross.Exceptions;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using GuardCore = Torvitec.Core.Guard;

namespace Torvitec.BlueControl.Android.Presenters
{
    public class AndroidNavigationPresenter : AppCompatViewPresenter
    {
        public AndroidNavigationPresenter(IEnumerable<Assembly> androidViewAssemblies) 
            : base(androidViewAssemblies)
        {
            AddPresentationHintHandler<MvxPopPresentationHint>(PopToViewModel);
        }

        protected override Task<bool> ShowViewPagerFragment(
            Type view, MvxViewPagerFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            // With no host of either kind, the current activity's view model type is written into
            // the attribute, so the page lands in the activity now in front.
            if (attribute.FragmentHostViewType == null && attribute.ActivityHostViewModelType == null)
            {
                attribute.ActivityHostViewModelType = GetCurrentActivityViewModelType();
            }

            ViewPager viewPager = null;
            FragmentManager fragmentManager = null;

            if (attribute.FragmentHostViewType != null)
            {
                var fragment = GetFragmentByViewType(attribute.FragmentHostViewType);
                if (fragment == null)
                {
                    throw new MvxException("Fragment not found", attribute.FragmentHostViewType.Name);
                }

                // The ViewPager is looked up inside the fragment's view, so a fragment whose view
                // has not been created yet cannot host pages.
                if (fragment.View == null)
                {
                    throw new MvxException(
                        "Fragment.View is null. Please consider calling Navigate later in your code",
                        attribute.FragmentHostViewType.Name);
                }

                viewPager = fragment.View.FindViewById<ViewPager>(attribute.ViewPagerResourceId);
                // Pages nested in a fragment use its ChildFragmentManager, not the activity's
                // manager.
                fragmentManager = fragment.ChildFragmentManager;
            }

            // When both host kinds are set, this block runs second, and its ViewPager and fragment
            // manager replace the fragment's.
            if (attribute.ActivityHostViewModelType != null)
            {
                var currentActivityViewModelType = GetCurrentActivityViewModelType();
                // If the expected host activity is not current, the request is stored in
                // PendingRequest and the host activity is shown; false reports that the page was
                // not shown yet.
                if (attribute.ActivityHostViewModelType != currentActivityViewModelType)
                {
                    PendingRequest = request;
                    ShowHostActivity(attribute);
                    return Task.FromResult(false);
                }

                viewPager = CurrentActivity.FindViewById<ViewPager>(attribute.ViewPagerResourceId);
                fragmentManager = CurrentFragmentManager;
            }

            if (viewPager == null)
            {
                throw new MvxException("ViewPager not found");
            }

            // Without an explicit tag, the fragment's Java name is used as the page tag.
            var tag = attribute.Tag ?? attribute.ViewType.FragmentJavaName();

            // An existing adapter of this type gets the page appended and is told to refresh. Any
            // other adapter, or none, is replaced by a new adapter that holds only this page.
            if (viewPager.Adapter is CustomFragmentPagerAdapter fragmentPagerAdapter)
            {
                fragmentPagerAdapter.FragmentsInfo.Add(
                    new MvxViewPagerFragmentInfo(attribute.Title, tag, attribute.ViewType, request));
                fragmentPagerAdapter.NotifyDataSetChanged();
            }
            else
            {
                var fragmentsInfo = new List<MvxViewPagerFragmentInfo>();
                fragmentsInfo.Add(new MvxViewPagerFragmentInfo(attribute.Title, tag, attribute.ViewType, request));

                viewPager.Adapter =
                    new CustomFragmentPagerAdapter(CurrentActivity, fragmentManager, fragmentsInfo);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// The view model and attribute are ignored; the whole current activity is finished, if
        /// there is one.
        /// </summary>
        protected override Task<bool> CloseViewPagerFragment(
            IMvxViewModel viewModel, MvxViewPagerFragmentPresentationAttribute attribute)
        {
            CurrentActivity?.Finish();
            return Task.FromResult(true);
        }

        public Task<bool> PopToViewModel(MvxPopPresentationHint hint)
        {
            GuardCore.NotNull(hint, nameof(hint));

            var viewModelType = hint.ViewModelToPopTo;
            // The back stack is searched before anything is closed, so an absent type throws
            // without finishing any activity.
            var viewModelFound = NavigationLifecycle.NavigationBackstack
                .Reverse()
                .Any(a => a.IsViewModelOfType(viewModelType));

            if (!viewModelFound)
            {
                throw new ViewNotPresentInBackstackException(viewModelType);
            }

            // Activities are finished newest first; the first match stays open (unless the hint
            // asks to remove it too) and everything above it is closed.
            foreach (var activity in NavigationLifecycle.NavigationBackstack.Reverse())
            {
                // Example: with back stack A, B, C, D and target B, activities D and C are
                // finished and B stays open, while A is never touched.
                if (activity.IsViewModelOfType(viewModelType))
                {
                    // Only the presence of the RemoveTopOnMatch key in the hint body matters; its
                    // value is not read.
                    if (hint.Body.Data.ContainsKey(Torvitec.BlueControl.Core.Extensions.IMvxNavigationServiceExtensions.RemoveTopOnMatch))
                        activity.Finish();
                    break;
                }

                activity.Finish();
            }

            return Task.FromResult(true);
        }

        protected override async Task<bool> CloseActivity(IMvxViewModel viewModel, 
            MvxActivityPresentationAttribute attribute)
        {
            // Every living activity whose view model implements IHasCancelCommand is finished,
            // walking the list in reverse, whichever view model is being closed. Each finish is
            // followed by a 100 ms delay.
            foreach (var activity in ApplicationLifecycle.LivingActivities.Reverse())
            {
                if (activity is IMvxView view && view.ViewModel is IHasCancelCommand viewModelWithCancel)
                {
                    activity.Finish();
                    await Task.Delay(100);
                }
            }

            // Next, the first living activity whose combined view model holds the closing view
            // model as either half is finished, and the method returns true.
            foreach (var activity in ApplicationLifecycle.LivingActivities)
            {
                if( activity is IMvxView view 
                    && view.ViewModel is ICombinedViewModel combinedViewModel 
                    && (combinedViewModel.FirstViewModel == viewModel || combinedViewModel.SecondViewModel == viewModel))
                {
                    activity.Finish();
                    return true;
                }
            }

            // If no combined host matched, the base presenter decides how to close the activity.
            return await base.CloseActivity(viewModel, attribute).ConfigureAwait(false);
        }
    }
}
