/*
 * Shows the current mobile number and lets the user enter a new one and choose a country code, all
 * bound to ChangeMobileNumberViewModel. UpdateViewReferences looks up the views in the inflated
 * layout, and CreateBindings, which reads those properties, then connects them to the view model.
 * The number field is bound two-way, the country-code row runs a command when tapped, and the
 * region code and flag image follow the view model. Messages from the view model's
 * ChangeCallFinishedInteraction are shown as long toasts through ErrorOccurredInteraction.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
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
    /// Register sets the Java class name, and Exported = false keeps this activity private to the
    /// app.
    /// </summary>
    [Register("eu.torvitec.ast.telnotra.ChangeMobileNumberActivity")]
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.SensorPortrait, Exported = false)]
    [MvvmCross.Platforms.Android.Presenters.Attributes.MvxActivityPresentation]
    public class ChangeMobileNumberActivity : BindingActivity<ChangeMobileNumberViewModel>
    {
        /// <summary>
        /// Every id used in UpdateViewReferences has to exist in this layout.
        /// </summary>
        protected override int ContentLayout => Resource.Layout.change_mobile_number_page;

        protected TextInputLayout ChangeMobileNumberInputLayout { get; set; }
        protected TextInputEditText ChangeMobileNumberInput { get; set; }
        protected global::Android.Widget.Button ChangeMobileNumberButton { get; set; }
        protected global::Android.Widget.ProgressBar ProgressBar { get; set; }
        protected global::Android.Widget.TextView MobileNumber { get; set; }
        protected global::Android.Widget.LinearLayout CountryCodeLayout { get; set; }
        protected global::Android.Widget.ImageView CountryCodeImageView { get; set; }
        protected global::Android.Widget.TextView CountryCodeTextView { get; set; }

        /// <summary>
        /// Set through the one-way binding to the view model's ChangeCallFinishedInteraction.
        /// </summary>
        private IMvxInteraction<string> _errorOccurredInteraction;
        public IMvxInteraction<string> ErrorOccurredInteraction
        {
            get => _errorOccurredInteraction;
            set
            {
                // The old interaction is released before the new one is attached, so no more than
                // one handler subscription is ever held.
                if (_errorOccurredInteraction != null)
                    _errorOccurredInteraction.Requested -= OnErrorOccured;
                _errorOccurredInteraction = value;
                if (_errorOccurredInteraction != null)
                    _errorOccurredInteraction.Requested += OnErrorOccured;
            }
        }

        #region Constructors
        public ChangeMobileNumberActivity()
        {
        }

        /// <summary>
        /// Constructor the Xamarin runtime uses to wrap an existing Java instance.
        /// </summary>
        public ChangeMobileNumberActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }
        #endregion

        protected override void UpdateViewReferences()
        {
            MobileNumber = SafeFindViewById<global::Android.Widget.TextView>(Resource.Id.mobile_number);
            ChangeMobileNumberInputLayout = SafeFindViewById<TextInputLayout>(Resource.Id.change_mobile_number_input_layout);
            ChangeMobileNumberInput = SafeFindViewById<TextInputEditText>(Resource.Id.change_mobile_number_input);
            ChangeMobileNumberButton = SafeFindViewById<global::Android.Widget.Button>(Resource.Id.change_mobile_number_button);
            CountryCodeLayout = SafeFindViewById<global::Android.Widget.LinearLayout>(Resource.Id.country_code_layout);
            CountryCodeImageView = SafeFindViewById<global::Android.Widget.ImageView>(Resource.Id.country_code_image_view);
            CountryCodeTextView = SafeFindViewById<global::Android.Widget.TextView>(Resource.Id.country_code_text_view);
            ProgressBar = SafeFindViewById<global::Android.Widget.ProgressBar>(Resource.Id.spinner);
        }

        protected override void CreateBindings()
        {
            // Bindings are gathered here and only take effect on Apply.
            var set = this.CreateBindingSet<ChangeMobileNumberActivity, ChangeMobileNumberViewModel>(ViewModel);

            set.Bind(SupportActionBar).For(seekBar => seekBar.Title).To(vm => vm.Title);
            set.Bind(MobileNumber).For(v => v.Text).To(vm => vm.CurrentMobileNumber);
            // Two-way: text typed by the user is written to MobileNumberEntry.Value, and changes
            // from the view model appear in the field.
            set.Bind(ChangeMobileNumberInput).For(v => v.Text).To(vm => vm.MobileNumberEntry.Value).TwoWay();
            // The layout displays MobileNumberEntry's validation message below the field.
            set.Bind(ChangeMobileNumberInputLayout).For(v => v.Error).To(vm => vm.MobileNumberEntry.ErrorMessage);
            // With no For, the button's default target binding is used, which for an MvvmCross
            // Button is its click.
            set.Bind(ChangeMobileNumberButton).To(vm => vm.ChangeMobileNumberCommand);
            // Tapping the whole country-code row runs ShowMobileNumberPhoneRegionsCommand.
            set.Bind(CountryCodeLayout).For(v => v.BindClick()).To(vm => vm.ShowMobileNumberPhoneRegionsCommand);
            set.Bind(CountryCodeTextView).For(v => v.Text).To(vm => vm.MobilePhoneNumberRegionCode);
            // Flag reaches the image view through a target binding looked up by the string name,
            // so a misspelled name is not caught at compile time.
            set.Bind(CountryCodeImageView).For("ByteToImageConverter").To(vm => vm.Flag);
            // The spinner is shown exactly while Busy is true.
            set.Bind(ProgressBar).For(v => v.BindVisible()).To(vm => vm.Busy);
            set.Bind(this).For(t => t.ErrorOccurredInteraction).To(vm => vm.ChangeCallFinishedInteraction).OneWay();
            set.Apply();
        }

        private void OnErrorOccured(object sender, MvxValueEventArgs<string> args)
        {
            // The toast is posted to the UI thread whichever thread raises the interaction.
            RunOnUiThread(() => {
                global::Android.Widget.Toast.MakeText(this, args.Value, global::Android.Widget.ToastLength.Long).Show();
            });
        }
        protected override void OnDestroy()
        {
            // The handler is detached only when the activity is destroyed without finishing, such
            // as on a configuration change.
            if (!IsFinishing)
            {
                ErrorOccurredInteraction = null;
            }
            base.OnDestroy();
        }
    }
}
