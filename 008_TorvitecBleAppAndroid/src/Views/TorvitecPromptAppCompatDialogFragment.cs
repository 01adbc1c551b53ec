/*
 * An AppCompat prompt dialog fragment. CreateDialog leaves building the dialog to the prompt
 * builder. Enter confirms the prompt, and Back cancels it only when the config is cancellable.
 * SetAction reads the entered text, reports it trimmed together with the ok flag through
 * Config.OnAction, and then dismisses the fragment.
 */
using Acr.UserDialogs;
using Acr.UserDialogs.Fragments;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace Torvitec.BleApp.Android.Views
{
    /// <summary>
    /// Dialog fragment for AppCompat activities, with content built by TorvitecPromptBuilder.
    /// </summary>
    public class TorvitecPromptAppCompatDialogFragment : AbstractAppCompatDialogFragment<PromptConfig>
    {
        protected override void OnKeyPress(object sender, DialogKeyEventArgs args)
        {
            base.OnKeyPress(sender, args);
            // Any key other than Enter and Back stays unhandled, so its default handling runs.
            args.Handled = false;

            switch (args.KeyCode)
            {
                case Keycode.Enter:
                    args.Handled = true;
                    this.SetAction(true);
                    break;
                case Keycode.Back:
                    // Back is consumed even when the prompt is not cancellable, which keeps the
                    // dialog open.
                    args.Handled = true;
                    if (this.Config.IsCancellable)
                        this.SetAction(false);
                    break;
            }
        }


        protected override global::Android.App.Dialog CreateDialog(PromptConfig config)
        {
            var builder = new TorvitecPromptBuilder();
            return builder.Build(this.AppCompatActivity, config);
        }

        protected virtual void SetAction(bool ok)
        {
            try
            {
                // The text field is searched in a fixed order: the view with id int.MaxValue
                // inside the dialog, then the dialog's focused view, then the activity's view with
                // the same id.
                var txt = this.Dialog.FindViewById<TextView>(int.MaxValue);
                if (txt == null)
                {
                    txt = this.Dialog.CurrentFocus as TextView;
                    if (txt == null)
                        txt = this.Activity.FindViewById<TextView>(int.MaxValue);
                }
                this.Config?.OnAction(new PromptResult(ok, txt.Text.Trim()));
                this.Dismiss();
            }
            catch
            {
            }
        }
    }
}
