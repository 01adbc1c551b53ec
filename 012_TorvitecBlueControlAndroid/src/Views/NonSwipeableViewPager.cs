/*
 * A ViewPager that ignores all touch input, so users cannot swipe between pages and pages change
 * only from code.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;
using System;

namespace Torvitec.BlueControl.Android.Views {
    [Register("eu.obratix.customers.torvitec.bluecontrol.NonSwipeableViewPager")]
    public class NonSwipeableViewPager : ViewPager {
        public NonSwipeableViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {

        }

        public NonSwipeableViewPager(Context context) : base(context) {
            
        }

        public NonSwipeableViewPager(Context context, IAttributeSet attrs) : base(context, attrs) {
          
        }

        /// <summary>
        /// Returning false means the pager never takes touches away from its child pages, so the
        /// children still receive them.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev) {
            return false;
        }

        /// <summary>
        /// Returning false leaves the event unconsumed, so the pager's own drag handling never
        /// runs.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e) {
            return false;
        }
    }
}
