/*
 * Pager adapter that raises PrimaryItemSet with the page position each time the ViewPager sets its
 * primary item. The event is raised after the base caching adapter has handled the call.
 */
using System;
using AndroidX.ViewPager.Widget;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using Java.Lang;
using MvvmCross.Platforms.Android.Views.ViewPager;

namespace Torvitec.BleApp.Android.Presenters;

[Register("eu.torvitec.ast.telnotra.CustomFragmentPagerAdapter")]
public class CustomFragmentPagerAdapter : MvxCachingFragmentStatePagerAdapter
{
    protected CustomFragmentPagerAdapter(nint javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    public CustomFragmentPagerAdapter(Context context, FragmentManager fragmentManager, List<MvxViewPagerFragmentInfo> fragmentsInfo)
        : base(context, fragmentManager, fragmentsInfo)
    {
    }

    public event EventHandler<ViewPager.PageSelectedEventArgs>? PrimaryItemSet;

    public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object objectValue)
    {
        base.SetPrimaryItem(container, position, objectValue);
        // The ViewPager can call SetPrimaryItem repeatedly for the same position, so handlers may
        // see one position more than once.
        PrimaryItemSet?.Invoke(this, new(position));
    }
}
