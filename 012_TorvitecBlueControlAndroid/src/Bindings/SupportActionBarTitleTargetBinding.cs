/*
 * Binds a string view-model property one way onto a support ActionBar's title. A null or empty
 * value calls the SetUpCompanyBrandTitle extension instead of setting any text.
 */
using AndroidX.AppCompat.App;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Torvitec.BlueControl.Android.Extensions;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;

namespace Torvitec.BlueControl.Android.Bindings
{
    public class SupportActionBarTitleTargetBinding : MvxTargetBinding<ActionBar, string>
    {
        public SupportActionBarTitleTargetBinding(ActionBar target)
            : base(target)
        {
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                Target.SetUpCompanyBrandTitle();
                return;
            }

            // Logo display is turned off whenever a non-empty title is set, so the bar shows the
            // text title rather than a logo.
            Target.SetDisplayUseLogoEnabled(false);
            Target.Title = value;
        }
    }
}
