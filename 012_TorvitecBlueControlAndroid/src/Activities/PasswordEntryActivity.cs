/*
 * Lets the user enter a password by binding the screen's views to PasswordEntryViewModel: the
 * password field and remember-me box sync both ways, while titles, caption, error state and the
 * login command come from the view model. Error messages raised through an MvvmCross interaction
 * reach the activity through a bound property and are shown as long toasts. The back button is
 * handed to the view model. Leak tracking starts in the parameterless constructor and stops on
 * disposal.
 */
using System;

using Android.App;
using Android.Widget;

using AndroidX.AppCompat.Widget;
using Google.Android.Material.TextField;

using Torvitec.App.Android.Activities;
using Torvitec.Core.Diagnostics;
using Torvitec.Core.Input;
using Torvitec.App.Android.Extensions;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Core.Authorization.ViewModels;

using MvvmCross.Platforms.Android.Binding;
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Android.Activities
{
    [Activity(Theme = "@style/AppTheme")]
    [global::Android.Runtime.Register("eu.northwind_apps.customers.torvitec.bluecontrol.PasswordEntryActivity")]
    [MvvmCross.Platforms.Android.Presenters.Attributes.MvxActivityPresentation]
    public class PasswordEntryActivity : BindingActivity<PasswordEntryViewModel>
    {
        #region interactions

        private IMvxInteraction<string> _errorOccurredInteraction;

        public IMvxInteraction<string> ErrorOccurredInteraction
        {
            get => _errorOccurredInteraction;
            // The old interaction is unsubscribed before the new one is stored, so a rebind or a
            // null value leaves no stale or duplicate handler.
            set
            {
                if (_errorOccurredInteraction != null)
                {
                    _errorOccurredInteraction.Requested -= OnAuthenticationErrorOccured;
                }

                _errorOccurredInteraction = value;

                if (_errorOccurredInteraction != null)
                {
                    _errorOccurredInteraction.Requested += OnAuthenticationErrorOccured;
                }
            }
        }

        #endregion

        #region Constructor

        public PasswordEntryActivity()
        {
            // Only this constructor starts tracking; the JNI-handle constructor below does not,
            // though Dispose stops tracking either way.
            LeakDetection.Default.Track(this);
        }

        public PasswordEntryActivity(IntPtr ptr,global::Android.Runtime.JniHandleOwnership ownership) : base(ptr,ownership)
        {
        }

        #endregion

        #region BackPressed

        /// <summary>
        /// base.OnBackPressed is not called, so the system does not close the activity; leaving is
        /// up to the view model's command.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.OnBackPressedCommand.Dispatch();
        }

        #endregion

        #region Layout und Variablen

        protected override int ContentLayout => Resource.Layout.activity_passwordentry;

        private TextView HeaderTitle { get; set; }
        private TextView Caption { get; set; }
        private Button LoginButton { get; set; }
        private TextInputLayout PasswordInputLayout { get; set; }
        private EditText Password { get; set; }
        private CheckBox RememberMe { get; set; }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            HeaderTitle = SafeFindViewById<TextView>(Resource.Id.HeaderTitle);
            Caption = SafeFindViewById<TextView>(Resource.Id.Caption);
            LoginButton = SafeFindViewById<Button>(Resource.Id.Btn_Login);
            PasswordInputLayout = SafeFindViewById<TextInputLayout>(Resource.Id.Il_Password);
            Password = SafeFindViewById<EditText>(Resource.Id.Password);
            RememberMe = SafeFindViewById<CheckBox>(Resource.Id.StoreLoginData);
        }

        #endregion

        #region Bindings

        protected override void CreateBindings()
        {
            base.CreateBindings();

            var bindingSet = this.CreateBindingSet<PasswordEntryActivity, PasswordEntryViewModel>(ViewModel);

            bindingSet.Bind(HeaderTitle).To(vm => vm.Title);
            bindingSet.Bind(Caption).To(vm => vm.Caption);
            bindingSet.Bind(LoginButton).To(vm => vm.AuthorizationCommand);
            // Two-way, so typed text reaches PasswordEntry and view-model changes to it show in
            // the field.
            bindingSet.Bind(Password)
                      .To(vm => vm.PasswordEntry)
                      .TwoWay();
            // Error text and ErrorEnabled are bound separately: HasErrorMessage switches the error
            // area on or off, and ErrorMessage supplies its text.
            bindingSet.Bind(PasswordInputLayout).For(v => v.Error)
                      .To(vm => vm.ErrorMessage);
            bindingSet.Bind(PasswordInputLayout).For(v => v.ErrorEnabled)
                      .To(vm => vm.HasErrorMessage);
            bindingSet.Bind(RememberMe)
                      .To(vm => vm.RememberPassword)
                      .TwoWay();
            // The checkbox stays bound to RememberPassword and is shown only while
            // CanRememberPassword holds.
            bindingSet.Bind(RememberMe)
                      .For(v => v.BindVisible())
                      .To(vm => vm.CanRememberPassword)
                      .TwoWay();
            bindingSet.Bind(SupportActionBar).For(v => v.Title)
                      .To(vm => vm.ToolbarTitle);
            // One-way, so only the view model's interaction object flows here; the property setter
            // then subscribes the toast handler.
            bindingSet.Bind(this).For(v => v.ErrorOccurredInteraction)
                      .To(vm => vm.ErrorOccurredInteraction)
                      .OneWay();

            // None of the bindings declared above take effect until the set is applied.
            bindingSet.Apply();
        }

        #endregion


        #region Abrüsten

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Tracking stops only after the base disposal has run.
            LeakDetection.Default.StopTracking(this);
        }

        #endregion

        #region Interaction handling

        private void OnAuthenticationErrorOccured(object sender, MvvmCross.Base.MvxValueEventArgs<string> args)
        {
            // The toast is created inside RunOnUiThread, so it is shown on the UI thread whichever
            // thread raised the request; args.Value is the message text.
            RunOnUiThread(() => Toast.MakeText(this, args.Value, ToastLength.Long)
                                     .Show());
        }
        #endregion
    }
}
