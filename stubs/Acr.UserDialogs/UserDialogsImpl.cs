// Stand-in for Acr.UserDialogs' Android layer (UserDialogs.Instance, UserDialogsImpl, the dialog
// fragment and builder bases): the dialogs still go to the console (see UserDialogs.cs); a dialog
// fragment is shown by presenting its config there. Toasts on an AppCompat activity go to
// ToastAppCompat, which the apps override; otherwise to the console.
using Acr.UserDialogs.Fragments;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using Dialog = Android.App.Dialog;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Instance already holds console dialogs here, with a top-activity function that returns null,
    /// so toasts go to the console; the library throws until UserDialogs.Init has been called.
    /// </summary>
    public static class UserDialogs
    {
        /// <summary>The console dialogs, until the app sets its own.</summary>
        public static IUserDialogs Instance { get; set; } = new UserDialogsImpl(() => null);
    }

    public class UserDialogsImpl : AbstractUserDialogs
    {
        public UserDialogsImpl(Func<Activity> getTopActivity) => TopActivityFunc = getTopActivity;

        protected Func<Activity> TopActivityFunc { get; }

        public override IDisposable Toast(ToastConfig cfg)
        {
            var activity = TopActivityFunc();
            return activity is AppCompatActivity compatActivity ? ToastAppCompat(compatActivity, cfg) : ToastFallback(activity, cfg);
        }

        protected virtual IDisposable ToastAppCompat(AppCompatActivity activity, ToastConfig cfg) => ToastFallback(activity, cfg);

        protected virtual IDisposable ToastFallback(Activity activity, ToastConfig cfg) => base.Toast(cfg);

        protected virtual string GetSnackbarText(ToastConfig cfg) => cfg.Message;

        /// <summary>
        /// Only a PromptConfig is shown, as a console prompt; any other config throws
        /// NotSupportedException, whereas the library shows the dialog fragment.
        /// </summary>
        protected virtual IDisposable ShowDialog<TFragment, TConfig>(AppCompatActivity activity, TConfig config)
            where TFragment : AbstractAppCompatDialogFragment<TConfig>
            => config is PromptConfig prompt ? base.Prompt(prompt) : throw new NotSupportedException(typeof(TConfig).Name);

        protected virtual IDisposable Show(Activity activity, Func<Dialog> dialogBuilder)
        {
            Dialog dialog = null;
            activity.SafeRunOnUi(() =>
            {
                dialog = dialogBuilder();
                dialog.Show();
            });
            return new DisposableAction(() => activity.SafeRunOnUi(() => dialog?.Dismiss()));
        }
    }

    public static class Extensions
    {
        public static void SafeRunOnUi(this Activity activity, Action action) => activity.RunOnUiThread(action);

        public static Android.Graphics.Color ToNative(this System.Drawing.Color color) => new Android.Graphics.Color(color.R, color.G, color.B, color.A);
    }
}

namespace Acr.UserDialogs.Builders
{
    public interface IAlertDialogBuilder<in T>
    {
        Dialog Build(Activity activity, T config);
        Dialog Build(AppCompatActivity activity, T config);
    }
}

namespace Acr.UserDialogs.Fragments
{
    public abstract class AbstractAppCompatDialogFragment<T> : AppCompatDialogFragment
    {
        public T Config { get; set; }

        public AppCompatActivity AppCompatActivity => Activity as AppCompatActivity;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = CreateDialog(Config);
            dialog.KeyPress += OnKeyPress;
            return dialog;
        }

        protected virtual void OnKeyPress(object sender, DialogKeyEventArgs args)
        {
        }

        protected abstract Dialog CreateDialog(T config);
    }
}
