/*
 * Places fragments into ViewPagers hosted by either an activity or a fragment, and pops activities
 * off the navigation backstack back to a requested view model. ShowViewPagerFragment resolves the
 * host, then appends a page to an existing CustomFragmentPagerAdapter or installs a new one. If
 * the host activity is not the current one, it stores PendingRequest, shows the host activity and
 * reports false. Closing a pager fragment finishes the current activity, and
 * MvxPopPresentationHint is routed to PopToViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using AndroidX.ViewPager.Widget;
using Torvitec.App.Android.Platform;
using Torvitec.BleApp.Android.Extensions;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.Core;
using MvvmCross.Exceptions;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;

namespace Torvitec.BleApp.Android.Presenters;

/// <summary>
/// Tailored navigation for the BleApp.
/// </summary>
public class AndroidNavigationPresenter : AppCompatViewPresenter
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AndroidNavigationPresenter" /> class.
    /// </summary>
    /// <param name="androidViewAssemblies">The android view assemblies.</param>
    public AndroidNavigationPresenter(IEnumerable<Assembly> androidViewAssemblies)
        : base(androidViewAssemblies)
    {
        AddPresentationHintHandler<MvxPopPresentationHint>(PopToViewModel);
    }

    protected override Task<bool> ShowViewPagerFragment(Type view, MvxViewPagerFragmentPresentationAttribute attribute, MvxViewModelRequest request)
    {
        // With no host given, the page goes into the current activity's ViewPager.
        if (attribute.FragmentHostViewType == null && attribute.ActivityHostViewModelType == null)
            attribute.ActivityHostViewModelType = GetCurrentActivityViewModelType();

        ViewPager? viewPager = null;
        FragmentManager? fragmentManager = null;

        if (attribute.FragmentHostViewType != null)
        {
            var fragment = GetFragmentByViewType(attribute.FragmentHostViewType);
            if (fragment == null)
                throw new MvxException("Fragment not found", attribute.FragmentHostViewType.Name);

            if (fragment.View == null)
                throw new MvxException("Fragment.View is null. Please consider calling Navigate later in your code", attribute.FragmentHostViewType.Name);

            viewPager = fragment.View.FindViewById<ViewPager>(attribute.ViewPagerResourceId);
            fragmentManager = fragment.ChildFragmentManager;
        }

        // When both hosts are set, this branch runs last, and its ViewPager and fragment manager
        // replace the fragment host's.
        if (attribute.ActivityHostViewModelType != null)
        {
            var currentActivityViewModelType = GetCurrentActivityViewModelType();
            if (attribute.ActivityHostViewModelType != currentActivityViewModelType)
            {
                PendingRequest = request;
                ShowHostActivity(attribute);
                return Task.FromResult(false);
            }

            viewPager = CurrentActivity!.FindViewById<ViewPager>(attribute.ViewPagerResourceId);
            fragmentManager = CurrentFragmentManager;
        }

        if (viewPager == null)
            throw new MvxException("ViewPager not found");

        // Without an explicit tag, the view type's Java name identifies the page.
        var tag = attribute.Tag ?? attribute.ViewType.FragmentJavaName();

        // The first page installs a new adapter with one entry, and a second page is appended and
        // notified, giving two pages. An adapter of any other type is replaced rather than
        // extended.
        if (viewPager.Adapter is CustomFragmentPagerAdapter adapter)
        {
            adapter.FragmentsInfo.Add(new MvxViewPagerFragmentInfo(attribute.Title, tag, attribute.ViewType, request));
            adapter.NotifyDataSetChanged();
        }
        else
        {
            var fragmentsInfo = new List<MvxViewPagerFragmentInfo>()
            {
                new(attribute.Title, tag, attribute.ViewType, request)
            };
            viewPager.Adapter = new CustomFragmentPagerAdapter(CurrentActivity!, fragmentManager!, fragmentsInfo);
        }

        return Task.FromResult(true);
    }

    protected override Task<bool> CloseViewPagerFragment(IMvxViewModel viewModel, MvxViewPagerFragmentPresentationAttribute attribute)
    {
        // Finishes the whole current activity along with all its pages, rather than removing one
        // page.
        CurrentActivity?.Finish();
        return Task.FromResult(true);
    }

    public Task<bool> PopToViewModel(MvxPopPresentationHint hint)
    {
        Guard.NotNull(hint, nameof(hint));

        var viewModelType = hint.ViewModelToPopTo;
        // Walks the backstack from its end. For a backstack of [A, B, C] popping to A, it finishes
        // C, then B, and stops at A, which stays. When no entry matches, it throws before anything
        // is finished. Each entry is cast to MvxActivity, so an entry of another type throws
        // InvalidCastException.
        var backstack = NavigationLifecycle.NavigationBackstack.AsEnumerable().Reverse();

        if (!backstack.Any(a => a.IsViewModelOfType(viewModelType)))
            throw new ViewNotPresentInBackstackException(viewModelType);

        foreach (MvxActivity a in backstack)
        {
            if (a.IsViewModelOfType(viewModelType))
                break;

            ((Activity)a).Finish();
        }

        return Task.FromResult(true);
    }
}
