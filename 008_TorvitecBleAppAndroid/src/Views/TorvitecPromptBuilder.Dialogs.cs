/*
 * Builds the text prompt dialog in two ways from the same PromptConfig: with the platform
 * AlertDialog for a plain Activity and with the AppCompat one for an AppCompatActivity. Each build
 * creates the input field and wires OK, and Cancel when allowed, to the config's action with the
 * trimmed text. It then creates the dialog and hooks text changes on it.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace Torvitec.BleApp.Android.Views
{
    /// <summary>
    /// The dialogs: title, message and one input (id int.MaxValue, where the dialog fragment looks
    /// for it); OK hands the trimmed text on, Cancel is offered only when the prompt is cancellable.
    /// </summary>
    public partial class TorvitecPromptBuilder
    {
        public Dialog Build(Activity activity, PromptConfig config)
        {
            var txt = CreateInput(activity, config);
            // A missing style id becomes 0, so the builder falls back to the activity's default
            // dialog theme. Back presses and outside taps don't dismiss it, so the action runs
            // only from a button.
            var builder = new global::Android.App.AlertDialog.Builder(activity, config.AndroidStyleId ?? 0)
                .SetCancelable(false)
                .SetTitle(config.Title)
                .SetMessage(config.Message)
                .SetView(txt)
                .SetPositiveButton(config.OkText, (sender, args) => config.OnAction?.Invoke(new PromptResult(true, txt.Text.Trim())));

            // Without Cancel the user can only leave through OK, since the dialog isn't
            // cancelable.
            if (config.IsCancellable)
                builder.SetNegativeButton(config.CancelText, (sender, args) => config.OnAction?.Invoke(new PromptResult(false, txt.Text.Trim())));

            var dialog = builder.Create();
            // Needs the created dialog, so it comes after Create.
            HookTextChanged(dialog, txt, config);
            return dialog;
        }

        public Dialog Build(AppCompatActivity activity, PromptConfig config)
        {
            var txt = CreateInput(activity, config);
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(activity, config.AndroidStyleId ?? 0)
                .SetCancelable(false)
                .SetTitle(config.Title)
                .SetMessage(config.Message)
                .SetView(txt)
                .SetPositiveButton(config.OkText, (sender, args) => config.OnAction?.Invoke(new PromptResult(true, txt.Text.Trim())));

            if (config.IsCancellable)
                builder.SetNegativeButton(config.CancelText, (sender, args) => config.OnAction?.Invoke(new PromptResult(false, txt.Text.Trim())));

            var dialog = builder.Create();
            HookTextChanged(dialog, txt, config);
            return dialog;
        }

        protected virtual EditText CreateInput(Context context, PromptConfig config)
        {
            var txt = new EditText(context)
            {
                Id = int.MaxValue,
                Hint = config.Placeholder
            };
            SetInputType(txt, config.InputType);

            if (config.Text != null)
            {
                txt.Text = config.Text;
                // Puts the cursor after the preset text, e.g. at 5 for a five-letter text.
                txt.SetSelection(config.Text.Length);
            }

            return txt;
        }
    }
}
