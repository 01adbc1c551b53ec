/*
 * Shows an onboarding Xamarin.Forms page inside a dialog-themed activity. OnCreate sets the
 * layout, stops touches outside the dialog from closing it, and initializes Forms. It then builds
 * an OnboardingPage from the view model's OnboardingInformation and places it as a support
 * fragment in the layout's frame. The close button's click handler is attached in OnResume and
 * removed in OnStop. A click finishes the activity.
 */
using Android.Runtime;
using AndroidX.Fragment.App;
using Forms.UI.Controls.Pages;
using Torvitec.App.Android.Activities;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

namespace Torvitec.BleApp.Android.Activities
{
    [MvxActivityPresentation]
    [global::Android.App.Activity(Theme = "@style/AppTheme.Dialog", Exported = false)]
    [Register("eu.obratix.customers.torvitec.bleapp.OnboardingScreenActivity")]
    public class OnboardingScreenActivity : BaseDialogActivity<OnboardingScreenViewModel>
    {
        protected ImageButton CloseButton { get; set; }

        public OnboardingScreenActivity()
        {
        }

        public OnboardingScreenActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #region --- Lifecycle

        protected override int ContentLayout => Resource.Layout.activity_onboarding;

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
		{
            base.OnCreate(savedInstanceState);

            SetContentView(ContentLayout);
            // The button can be found only after SetContentView has inflated the layout.
            CloseButton = FindViewById<ImageButton>(Resource.Id.close_button);
            // With the dialog theme, a touch outside the window would otherwise finish the
            // activity.
            SetFinishOnTouchOutside(false);

            // Xamarin.Forms must know its Android host before the Forms page is made.
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            CreateOnboardingFragment();
		}

        protected override void OnResume()
        {
            base.OnResume();
            // This handler is removed again in OnStop.
            CloseButton.Click += CloseButton_Click;
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Finish();
        }

        private void CreateOnboardingFragment()
        {
            var onboardingParameter = ViewModel.OnboardingInformation;
            // OnboardingInformation must already be set on the view model, because the page cannot
            // be built without it.
            Guard.NotNull(onboardingParameter, nameof(onboardingParameter));

            var onboardingPage = new OnboardingPage(onboardingParameter);

            // CreateSupportFragment wraps the Forms page as an AndroidX fragment. This depends on
            // the Forms.Init call made earlier in OnCreate.
            var onboardingFragment = onboardingPage.CreateSupportFragment(this);

            // Replace leaves only this fragment in onboarding_fragment_frame, even if the frame
            // already held one.
            RunOnUiThread(()
                => SupportFragmentManager
                    .BeginTransaction()
                    .Replace(Resource.Id.onboarding_fragment_frame, onboardingFragment)
                    .Commit()
                );
        }

        protected override void OnStop()
        {
            base.OnStop();
            CloseButton.Click -= CloseButton_Click;
        }

        #endregion
    }
}
