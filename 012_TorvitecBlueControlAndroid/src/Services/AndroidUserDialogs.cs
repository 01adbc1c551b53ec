/*
 * Changes how Acr.UserDialogs shows toasts on Android. A config that carries an action takes the
 * AppCompat path only when the top activity is an AppCompatActivity. A plain message is shown as a
 * native long toast, created on the activity's UI thread.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace Torvitec.BlueControl.Android.Services
{
    public class AndroidUserDialogs : UserDialogsImpl
    {
        public AndroidUserDialogs(
            Func<Activity> getTopActivity) : base(getTopActivity)
        {
        }

        public override IDisposable Toast(
            ToastConfig cfg)
        {
            var activity = TopActivityFunc();
            // A config without an action, or a top activity of another type, goes to the fallback
            // path.
            if (activity is AppCompatActivity compactActivity && cfg.Action != null)
            {
                return ToastAppCompat(compactActivity, cfg);
            }
            else
            {
                return ToastFallback(activity, cfg);
            }
        }

        public override IDisposable Toast(
            string message,
            TimeSpan? dismissTimer)
        {
            var completionSource = new TaskCompletionSource<IDisposable>(TaskContinuationOptions.RunContinuationsAsynchronously);
            Activity activity = TopActivityFunc();
            activity.RunOnUiThread(() =>
            {
                var toast = global::Android.Widget.Toast.MakeText(activity, message, ToastLength.Long);
                toast.Show();
                completionSource.SetResult(toast);
            });
            // Waits until the UI-thread callback has set the result, then returns the shown toast
            // as the IDisposable.
            return completionSource.Task.Result;
        }
    }
}
