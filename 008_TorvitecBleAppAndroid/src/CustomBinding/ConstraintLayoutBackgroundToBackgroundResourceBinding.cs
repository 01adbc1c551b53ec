/*
 * A one-way MvvmCross target binding that swaps a ConstraintLayout's background drawable based on
 * a bool from the view model. The framework passes each new value to SetValueImpl: true selects
 * background_trigger and false selects background.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Torvitec.App.Android;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using Java.Lang;

namespace Torvitec.BleApp.Android.CustomBinding
{
    public class ConstraintLayoutBackgroundToBackgroundResourceBinding : MvxConvertingTargetBinding
    {
        public ConstraintLayoutBackgroundToBackgroundResourceBinding(ConstraintLayout constraintLayout) : base(constraintLayout)
        {
        }

        protected ConstraintLayout ConstraintLayout
        {
            get { return Target as ConstraintLayout; }
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.OneWay; }
        }

        /// <summary>
        /// Bool is the type the framework converts source values to before SetValueImpl receives
        /// them.
        /// </summary>
        public override System.Type TargetValueType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            var container = (ConstraintLayout)target;
            // The value must be a non-null bool here, because unboxing anything else throws.
            var enabled = (bool)value;

            if (enabled)
            {
                container.SetBackgroundResource(Resource.Drawable.background_trigger);
            }
            else
            {
                container.SetBackgroundResource(Resource.Drawable.background);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
        }
    }
}
