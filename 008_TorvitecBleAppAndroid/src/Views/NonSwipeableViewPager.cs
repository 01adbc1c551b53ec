/*
 * A ViewPager that ignores all touch input, so pages can only be changed from code and not by
 * swiping. The Register attribute gives it a fixed Java name for use in layouts.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;
using System;

namespace Torvitec.BleApp.Android.Views
{
    [Register("eu.torvitec.ast.telnotra.NonSwipeableViewPager")]
    public class NonSwipeableViewPager : ViewPager
    {
        public NonSwipeableViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public NonSwipeableViewPager(Context context) : base(context)
        {
        }

        public NonSwipeableViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Returning false means the pager never takes touches away from its children, so taps
        /// still reach the page content.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            //DO NOTHING (This will ensure that the ViewPager doesnt responsed to swipe action)
            return false;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            //ALSO HERE DO NOTHING
            return false;
        }
    }
}
