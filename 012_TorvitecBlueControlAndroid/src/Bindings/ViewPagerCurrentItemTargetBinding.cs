/*
 * Keeps a ViewPager's current page and an int view-model property in sync in both directions.
 * SubscribeToEvents weakly subscribes to PageSelected, so a page change pushes CurrentItem back to
 * the source through FireValueChanged. SetValue moves the pager when the source changes, and
 * Dispose drops the subscription.
 */
using System;
using AndroidX.ViewPager.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.WeakSubscription;

namespace Torvitec.BlueControl.Android.Bindings
{
    public class ViewPagerCurrentItemTargetBinding : MvxTargetBinding<ViewPager, int>
    {
        private IDisposable _subscription;
        public ViewPagerCurrentItemTargetBinding(ViewPager target) : base(target)
        {
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        public override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // The weak subscription keeps the event from holding the binding alive. The returned
            // token is kept so that Dispose can end it.
            _subscription = Target.WeakSubscribe<ViewPager, ViewPager.PageSelectedEventArgs>(
                nameof(Target.PageSelected), OnPageSelected);
        }

        private void OnPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            // Target is read once into a local and checked, because the binding's target may
            // already be gone; when it is null, the update is skipped.
            var target = Target;
            if (target != null)
            {
                FireValueChanged(target.CurrentItem);
            }
        }

        protected override void SetValue(int value)
        {
            var target = Target;
            if (target != null)
            {
                // Setting CurrentItem to a different page can raise PageSelected, which echoes the
                // same value back through OnPageSelected.
                target.CurrentItem = value;
            }
        }
        
        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            _subscription?.Dispose();
            _subscription = null;
        }
    }
}
