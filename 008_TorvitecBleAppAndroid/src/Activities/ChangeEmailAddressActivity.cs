/*
 * Collects a new email address, entered twice, together with a password, and binds these fields, a
 * label for the current address, a submit button and a spinner to ChangeEmailAddressViewModel.
 * Typed text flows back into the view model through two-way bindings, while the title, error texts
 * and busy state flow from the view model to the view. The view model's
 * ChangeCallFinishedInteraction is pushed into ErrorOccurredInteraction, and each Requested event
 * on it becomes a long toast. CreateBindings reads the view properties, so UpdateViewReferences
 * must have filled them before the bindings are created.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Google.Android.Material.TextField;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// Register fixes the Java class name Android sees, and Exported = false keeps other apps from
    /// starting this activity directly.
    /// </summary>
    [Register("eu.torvitec.ast.telnotra.ChangeEmailAddressActivity")]
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.SensorPortrait, Exported = false)]
    [MvvmCross.Platforms.Android.Presenters.Attributes.MvxActivityPresentation]
    public class ChangeEmailAddressActivity : BindingActivity<ChangeEmailAddressViewModel>
    {
        /// <summary>
        /// Layout the base activity inflates; every id looked up in UpdateViewReferences has to
        /// exist in it.
        /// </summary>
        protected override int ContentLayout => Resource.Layout.change_email_address_page;

        protected TextInputLayout NewEmailAddressInputLayout { get; set; }
        protected TextInputEditText NewEmailAddressInput { get; set; }
        protected TextInputLayout RepeatedNewEmailAddressInputLayout { get; set; }
        protected TextInputEditText RepeatedNewEmailAddressInput { get; set; }
        protected TextInputLayout PasswordInputLayout { get; set; }
        protected TextInputEditText PasswordInput { get; set; }
        protected global::Android.Widget.Button ChangeEmailAddressButton { get; set; }
        protected global::Android.Widget.ProgressBar ProgressBar { get; set; }
        protected global::Android.Widget.TextView EmailAddress { get; set; }

        /// <summary>
        /// Backing field for the interaction the view model supplies through a one-way binding.
        /// </summary>
        private IMvxInteraction<string> _errorOccurredInteraction;
        public IMvxInteraction<string> ErrorOccurredInteraction
        {
            get => _errorOccurredInteraction;
            set
            {
                // Detaching from the previous interaction first means a rebind or a reset to null
                // never leaves two handlers attached, which would show each message twice.
                if (_errorOccurredInteraction != null)
                    _errorOccurredInteraction.Requested -= OnErrorOccured;
                _errorOccurredInteraction = value;
                if (_errorOccurredInteraction != null)
                    _errorOccurredInteraction.Requested += OnErrorOccured;
            }
        }

        #region Constructors
        public ChangeEmailAddressActivity()
        {
        }

        /// <summary>
        /// Used by the Xamarin runtime when it wraps an existing Java-side instance.
        /// </summary>
        public ChangeEmailAddressActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }
        #endregion

        protected override void UpdateViewReferences()
        {
            EmailAddress = SafeFindViewById<global::Android.Widget.TextView>(Resource.Id.email_address);
            NewEmailAddressInputLayout = SafeFindViewById<TextInputLayout>(Resource.Id.new_email_address_input_layout);
            NewEmailAddressInput = SafeFindViewById<TextInputEditText>(Resource.Id.new_email_address_input_edit_entity);
            RepeatedNewEmailAddressInputLayout = SafeFindViewById<TextInputLayout>(Resource.Id.repeat_new_email_address_input_layout);
            RepeatedNewEmailAddressInput = SafeFindViewById<TextInputEditText>(Resource.Id.repeat_new_email_address_input_edit_entity);
            PasswordInputLayout = SafeFindViewById<TextInputLayout>(Resource.Id.password_input_layout);
            PasswordInput = SafeFindViewById<TextInputEditText>(Resource.Id.password_input_edit_entity);
            ChangeEmailAddressButton = SafeFindViewById<global::Android.Widget.Button>(Resource.Id.change_email_address_button);
            ProgressBar = SafeFindViewById<global::Android.Widget.ProgressBar>(Resource.Id.spinner);
        }

        protected override void CreateBindings()
        {
            // All bindings below are collected in this set and take effect only when Apply is
            // called at the end.
            var set = this.CreateBindingSet<ChangeEmailAddressActivity, ChangeEmailAddressViewModel>(ViewModel);

            // The action bar title follows the view model's Title.
            set.Bind(SupportActionBar).For(seekBar => seekBar.Title).To(vm => vm.Title);
            set.Bind(EmailAddress).For(v => v.Text).To(vm => vm.Email);
            // Two-way binding: each edit in the field is written into NewEmailEntry.Value, and a
            // change made by the view model is shown in the field.
            set.Bind(NewEmailAddressInput).For(v => v.Text).To(vm => vm.NewEmailEntry.Value).TwoWay();
            set.Bind(NewEmailAddressInputLayout).For(v => v.Error).To(vm => vm.NewEmailEntry.ErrorMessage);
            // This binding and the one above both target the same layout's Error property, so the
            // field shows whichever of the two sources was updated most recently.
            set.Bind(NewEmailAddressInputLayout).For(v => v.Error).To(vm => vm.NewEmailAddressError);
            set.Bind(RepeatedNewEmailAddressInput).For(v => v.Text).To(vm => vm.RepeatedNewEmailEntry.Value).TwoWay();
            // The repeated-address field is also two-way bound to two view model properties, so
            // typed text is written into both of them.
            set.Bind(RepeatedNewEmailAddressInput).For(v => v.Text).To(vm => vm.RepeatedNewEmailAddress).TwoWay();
            set.Bind(RepeatedNewEmailAddressInputLayout).For(v => v.Error).To(vm => vm.RepeatedNewEmailAddressError);
            set.Bind(PasswordInput).For(v => v.Text).To(vm => vm.PasswordEntry.Value).TwoWay();
            set.Bind(PasswordInputLayout).For(v => v.Error).To(vm => vm.PasswordEntry.ErrorMessage);
            // A tap on the button runs ChangeEmailAddressCommand.
            set.Bind(ChangeEmailAddressButton).For(v => v.BindClick()).To(vm => vm.ChangeEmailAddressCommand);
            // The spinner is visible exactly while Busy is true.
            set.Bind(ProgressBar).For(v => v.BindVisible()).To(vm => vm.Busy);
            // One-way: the view model's interaction object is handed to the view, and the setter
            // above subscribes to it.
            set.Bind(this).For(t => t.ErrorOccurredInteraction).To(vm => vm.ChangeCallFinishedInteraction).OneWay();
            set.Apply();
        }

        private void OnErrorOccured(object sender, MvxValueEventArgs<string> args)
        {
            // RunOnUiThread puts the toast on the UI thread whichever thread raises Requested.
            RunOnUiThread(() => {
                global::Android.Widget.Toast.MakeText(this, args.Value, global::Android.Widget.ToastLength.Long).Show();
            });
        }
        protected override void OnDestroy()
        {
            // The handler is detached only when the activity is destroyed without finishing, as on
            // a configuration change; a finishing activity keeps its subscription until the base
            // teardown.
            if (!IsFinishing)
            {
                ErrorOccurredInteraction = null;
            }
            base.OnDestroy();
        }
    }
}
