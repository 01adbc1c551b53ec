/*
 * Maps a bool view-model property one way onto a View's background. True selects one drawable
 * resource ID and false selects the other; both IDs are fixed when the binding is built.
 */
using Android.Provider;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;

namespace Torvitec.BlueControl.Android.Bindings
{
    public class ViewBoolToBackgroundResourceTargetBinding : MvxTargetBinding<View, bool>
    {
        /// <summary>
        /// These are set only by the constructor and never change afterward.
        /// </summary>
        private int _resourceIdOnTrue;
        private int _resourceIdOnFalse;
        
        public ViewBoolToBackgroundResourceTargetBinding(View target, int resourceIdOnTrue, int resourceIdOnFalse)
            : base(target)
        {
            _resourceIdOnTrue = resourceIdOnTrue;
            _resourceIdOnFalse = resourceIdOnFalse;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValue(bool value)
        {
            // For example, with IDs (A, B), true calls SetBackgroundResource(A) and false calls
            // SetBackgroundResource(B); each update replaces the background outright.
            var resourceId = value ? _resourceIdOnTrue : _resourceIdOnFalse;
            Target.SetBackgroundResource(resourceId);
        }
    }
}
