/*
 * Base class for dialog-style activities whose view model exposes a cancel command. The window has
 * no toolbar and does not close on outside touches. When the activity finishes, by any route, the
 * cancel command is dispatched so closing the window counts as cancelling.
 */
using Android.OS;
using Torvitec.Core.Input;
using Torvitec.App.Core.ViewModels;
using MvvmCross.ViewModels;

namespace Torvitec.App.Android.Activities
{
    public abstract class BaseDialogActivity<TViewModel> : BindingActivity<TViewModel>
        where TViewModel : class, IMvxViewModel, IHasCancelCommand
    {
        protected BaseDialogActivity() : base()
        {
        }

        protected BaseDialogActivity(System.IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }
        
        protected override void OnCreate(Bundle bundle)
        {
            HasToolbar = false;
            base.OnCreate(bundle);
            SetFinishOnTouchOutside(false);
        }

        protected override void OnDestroy()
        {
            // Skipped on destruction for recreation, so a rotation does not cancel. The
            // null-conditionals make a missing view model or command a no-op.
            if(IsFinishing)
                ViewModel?.CancelCommand?.Dispatch();

            base.OnDestroy();
        }
    }
}
