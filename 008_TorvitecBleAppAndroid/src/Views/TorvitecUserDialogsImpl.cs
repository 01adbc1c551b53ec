/*
 * Customizes the Acr.UserDialogs implementation. Prompt uses the fragment-based dialog when the
 * top activity is an AppCompatActivity, and otherwise builds the dialog directly through the
 * library's Show. ToastAppCompat builds a snackbar on the UI thread, applies the config's colour,
 * top position and action, and returns a disposable that dismisses it.
 */
using Acr.UserDialogs;
using AndroidX.AppCompat.App;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Util;
using Android.Widget;
using Google.Android.Material.Dialog;
using Google.Android.Material.Snackbar;
using Google.Android.Material.TextField;
using System;
using AndroidX.CoordinatorLayout.Widget;
using Android.Graphics;

namespace Torvitec.BleApp.Android.Views
{
    /// <summary>
    /// Replaces the library's prompt with TorvitecPromptBuilder and shows AppCompat toasts as
    /// snackbars.
    /// </summary>
    public class TorvitecUserDialogsImpl : UserDialogsImpl
    {
        public TorvitecUserDialogsImpl(Func<Activity> getTopActivity) : base(getTopActivity)
        {
        }

        public override IDisposable Prompt(PromptConfig config)
        {
            // The top activity is read on every call, so the prompt attaches to whichever activity
            // is current.
            var activity = TopActivityFunc();

            if (activity is AppCompatActivity compatActivity)
            {
                return ShowDialog<TorvitecPromptAppCompatDialogFragment, PromptConfig>(compatActivity, config);
            }

            return Show(activity, () =>
            {
                var builder = new TorvitecPromptBuilder();
                return builder.Build(activity, config);
            });
        }

        protected override IDisposable ToastAppCompat(AppCompatActivity activity, ToastConfig cfg)
        {
            // This is assigned inside the UI-thread callback. The returned disposable captures the
            // variable, so it dismisses the snackbar created there.
            Snackbar snackBar = null;
            activity.SafeRunOnUi(() =>
            {
                var parentView = activity.Window.DecorView.RootView.FindViewById(global::Android.Resource.Id.Content);
                var viewGroup = (ViewGroup)parentView;
                if (viewGroup.ChildCount > 0)
                {
                    var view = viewGroup.GetChildAt(0);
                    // When the content's first child is a CoordinatorLayout, the snackbar is
                    // anchored to it, which gives it the Material swipe-to-dismiss and coordinated
                    // movement. Otherwise the content view itself is the parent.
                    if (view is CoordinatorLayout)
                    {
                        parentView = view;
                    }
                }


                var text = this.GetSnackbarText(cfg);
                // The duration is passed in milliseconds, so a 3-second toast becomes 3000.
                snackBar = Snackbar.Make(parentView, text, (int)cfg.Duration.TotalMilliseconds);

                if (cfg.BackgroundColor != null)
                {
                    snackBar.View.SetBackgroundColor(cfg.BackgroundColor.Value.ToNative());
                }
                if (cfg.Position == ToastPosition.Top)
                {
                    // Moving the snackbar to the top works only when its view carries FrameLayout
                    // parameters. In every other case the Top position is ignored.
                    if (snackBar.View.LayoutParameters is FrameLayout.LayoutParams layoutParams)
                    {
                        layoutParams.Gravity = GravityFlags.Top;
                        // The snackbar keeps an 80-pixel gap from the top edge.
                        layoutParams.SetMargins(0, 80, 0, 0);
                        snackBar.View.LayoutParameters = layoutParams;
                    }

                }
                if (cfg.Action != null)
                {
                    // Tapping the action runs the configured callback and then dismisses the
                    // snackbar.
                    snackBar.SetAction(cfg.Action.Text, x =>
                    {
                        cfg.Action?.Action?.Invoke();
                        snackBar.Dismiss();
                    });

                    if (cfg.Action.TextColor != null)
                    {
                        snackBar.SetActionTextColor((int)cfg.Action.TextColor.Value.ToNative());
                    }
                }

                snackBar.Show();
            });

            return new DisposableAction(() =>
            {
                snackBar.Dismiss();
            });
        }
    }
}
