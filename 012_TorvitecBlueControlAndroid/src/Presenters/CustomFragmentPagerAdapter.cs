/*
 * A caching fragment-state pager adapter that also raises PrimaryItemSet each time the pager makes
 * a page its primary item, passing that position as PageSelectedEventArgs. The presenter creates
 * it with the first page and appends further pages to its FragmentsInfo list afterward.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using AndroidX.ViewPager.Widget;
using MvvmCross.Platforms.Android.Views.ViewPager;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using Object = Java.Lang.Object;

namespace Torvitec.BlueControl.Android.Presenters
{
    /// <summary>
    /// Register fixes the Java class name this type is exposed under; the protected IntPtr
    /// constructor lets the runtime wrap an existing Java instance.
    /// </summary>
    [Register("eu.obratix.customers.torvitec.bluecontrol.CustomFragmentPagerAdapter")]
    public class CustomFragmentPagerAdapter : MvxCachingFragmentStatePagerAdapter
    {
        protected CustomFragmentPagerAdapter( IntPtr javaReference, JniHandleOwnership transfer ) 
            : base(javaReference, transfer )
        {
        }

        public CustomFragmentPagerAdapter(Context context, FragmentManager fragmentManager,
            List<MvxViewPagerFragmentInfo> fragmentsInfo)
            : base(context, fragmentManager, fragmentsInfo)
        {
            
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Object objectValue)
        {
            base.SetPrimaryItem(container, position, objectValue);
            // The event fires after the base call on every SetPrimaryItem, which the pager can
            // call more than once for the same position, so handlers may see repeats.
            PrimaryItemSet?.Invoke(this, new ViewPager.PageSelectedEventArgs(position));
        }

        public event EventHandler<ViewPager.PageSelectedEventArgs> PrimaryItemSet;
    }
}
