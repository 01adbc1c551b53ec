/*
 * Helpers for building prompt dialogs from a PromptConfig. HookTextChanged runs the config's
 * OnTextChanged callback when the dialog is shown and after every edit. The callback can veto the
 * input, which disables the positive button, or rewrite the value, which is then written back into
 * the field. GetButton finds a button on either an AppCompat or a framework AlertDialog.
 * SetInputType maps the library's InputType values to Android input flags.
 */
using System;
using System.Globalization;
using Acr.UserDialogs;
using Acr.UserDialogs.Builders;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.TextField;
using Button = Android.Widget.Button;

namespace Torvitec.BleApp.Android.Views
{
    public partial class TorvitecPromptBuilder : IAlertDialogBuilder<PromptConfig>
    {
        protected virtual void HookTextChanged(Dialog dialog, EditText txt, PromptConfig config)
        {
            // Without a callback, nothing is hooked and the field's IME options stay as they are.
            if (config.OnTextChanged == null)
                return;

            // gets reset
            txt.ImeOptions = ImeAction.None;

            // -1 is Android's id for the positive dialog button.
            var buttonId = -1;
            // A single args object is shared by both handlers and reused on every change.
            var promptArgs = new PromptTextChangedArgs { Value = txt.Text };

            // hook into the show event so the positive button is disabled on creation if there is no text available
            dialog.ShowEvent += (sender, args) =>
            {
                // This runs on show because the dialog's buttons only exist once it is shown. The
                // button starts disabled when the initial text is invalid.
                config.OnTextChanged(promptArgs);
                this.GetButton(dialog, buttonId).Enabled = promptArgs.IsValid;
            };

            txt.AfterTextChanged += (sender, args) =>
            {
                // IsValid is reset before each callback so an earlier rejection does not stick,
                // which means the callback must set false every time it rejects.
                promptArgs.IsValid = true;
                promptArgs.Value = txt.Text;
                config.OnTextChanged(promptArgs);
                this.GetButton(dialog, buttonId).Enabled = promptArgs.IsValid;

                // When the callback changed Value, it is written back and the cursor moves to the
                // end. For example, with a callback that uppercases "ab", the field becomes "AB"
                // with the cursor at 2. Setting Text raises this handler again, and that pass ends
                // once the callback leaves the text unchanged.
                if (!txt.Text.Equals(promptArgs.Value))
                {
                    txt.Text = promptArgs.Value;
                    txt.SetSelection(txt.Text.Length);
                }
            };
        }

        protected virtual Button GetButton(Dialog dialog, int buttonId)
        {
            // The AppCompat type is checked first. Any other Dialog type throws.
            if (dialog is AndroidX.AppCompat.App.AlertDialog compatDialog)
                return compatDialog.GetButton(buttonId);

            if (dialog is global::Android.App.AlertDialog nativeDialog)
                return nativeDialog.GetButton(buttonId);

            throw new ArgumentException("Invalid dialog type.  This exception should never be seen. " + dialog.GetType());
        }

        public static void SetInputType(TextView txt, InputType inputType)
        {
            // Every input type starts as single-line, including the password cases, which do not
            // set it again.
            txt.SetSingleLine(true);

            // Values without a case, such as the default, keep the field's current input type.
            switch (inputType)
            {
                case InputType.DecimalNumber:
                    txt.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal | InputTypes.NumberFlagSigned;
                    txt.SetSingleLine(true);
                    // Only digits, the current culture's decimal separator and its negative sign
                    // can be typed. In a culture that uses a comma, "-1,5" can be entered but "."
                    // is rejected.
                    txt.KeyListener = DigitsKeyListener.GetInstance("1234567890" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + CultureInfo.CurrentCulture.NumberFormat.NegativeSign);
                    break;

                case InputType.Email:
                    txt.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
                    txt.SetSingleLine(true);
                    break;

                case InputType.Name:
                    txt.InputType = InputTypes.TextVariationPersonName;
                    txt.SetSingleLine(true);
                    break;

                case InputType.Number:
                    txt.InputType = InputTypes.ClassNumber;
                    txt.SetSingleLine(true);
                    break;

                case InputType.NumericPassword:
                    // The password transformation masks the characters, and NoSuggestions keeps
                    // the typed text out of keyboard suggestions.
                    txt.TransformationMethod = PasswordTransformationMethod.Instance;
                    txt.InputType = InputTypes.TextFlagNoSuggestions | InputTypes.ClassNumber;
                    break;

                case InputType.Password:
                    txt.TransformationMethod = PasswordTransformationMethod.Instance;
                    txt.InputType = InputTypes.TextFlagNoSuggestions;
                    break;

                case InputType.Phone:
                    txt.InputType = InputTypes.ClassPhone;
                    txt.SetSingleLine(true);
                    break;

                case InputType.Url:
                    txt.InputType = InputTypes.TextVariationUri;
                    txt.SetSingleLine(true);
                    break;
            }
        }
    }
}
