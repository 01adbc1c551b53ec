/*
 * Lets the user name a new admin key and share it now or later, with every view driven by
 * CreateAdminKeyViewModel. UpdateViewReferences looks up the close button, failure label, name
 * input, both share buttons and the progress indicator. CreateBindings then wires them to the view
 * model's commands, entry and status properties. While Busy is true, the indicator shows and the
 * input controls are disabled.
 */
using System;

using Google.Android.Material.TextField;

using Android.App;
using Android.Runtime;
using Android.Widget;

using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

using Torvitec.App.Core.Binding;

namespace Torvitec.BleApp.Android.Activities
{
    [MvxActivityPresentation]
    [Register("eu.torvitec.ast.telnotra.CreateAdminKeyActivity")]
    [Activity(Theme = "@style/AppTheme", Exported = false)]
    public class CreateAdminKeyActivity : BindingActivity<CreateAdminKeyViewModel>
    {
        protected override int ContentLayout => Resource.Layout.activity_create_admin_key;

        protected ImageButton CloseButton { get; set; }
        protected TextView FailureLabel { get; set; }
        protected TextInputLayout KeyNameInputLayout { get; set; }
        protected TextInputEditText KeyNameInputField { get; set; }
        protected Button ShareNowButton { get; set; }
        protected Button ShareLaterButton { get; set; }
        protected ProgressBar ActivityIndicator { get; set; }

        public CreateAdminKeyActivity()
        {
        }

        public CreateAdminKeyActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void UpdateViewReferences()
        {
            CloseButton = SafeFindViewById<ImageButton>(Resource.Id.CloseButton);
            FailureLabel = SafeFindViewById<TextView>(Resource.Id.FailureLabel);
            KeyNameInputLayout = SafeFindViewById<TextInputLayout>(Resource.Id.KeyNameInputLayout);
            KeyNameInputField = SafeFindViewById<TextInputEditText>(Resource.Id.KeyNameInputField);
            ShareNowButton = SafeFindViewById<Button>(Resource.Id.ShareNowButton);
            ShareLaterButton = FindViewById<Button>(Resource.Id.ShareLaterButton);
            ActivityIndicator = SafeFindViewById<ProgressBar>(Resource.Id.activityIndicator);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet(ViewModel);

            set.Bind(SupportActionBar).For(bar => bar.Title).To(vm => vm.Title);

            set.Bind(CloseButton).For(v => v.BindClick()).To(vm => vm.CancelCommand);

            // Without For, MvvmCross binds the view's default target: the text for the edit field
            // and label, and the click for the buttons. Typed text flows back into
            // KeyNameEntry.Value.
            set.Bind(KeyNameInputField).To(vm => vm.KeyNameEntry.Value);
            // The entry's validation message is shown as the layout's error, and a null message
            // clears it.
            set.Bind(KeyNameInputLayout).For(v => v.Error).To(vm => vm.KeyNameEntry.ErrorMessage);

            set.Bind(ShareLaterButton).To(vm => vm.ShareLaterCommand);
            set.Bind(ShareNowButton).To(vm => vm.ShareNowCommand);

            set.Bind(FailureLabel).To(vm => vm.FailureMessage);

            set.Bind(ActivityIndicator).For(v => v.BindVisible()).To(vm => vm.Busy);
            // Not inverts Busy, so the name field and Share Later are usable only while no work is
            // running.
            set.Bind(KeyNameInputField).For(v => v.Enabled).ByCombining(ValueCombiners.Not, (vm => vm.Busy));
            set.Bind(ShareLaterButton).For(v => v.Enabled).ByCombining(ValueCombiners.Not, (vm => vm.Busy));
            // Share Now needs both values true. For example, with NotBusy true and
            // InstantSharingAvailable false, And gives false, so Share Now stays disabled while
            // Share Later stays enabled.
            set.Bind(ShareNowButton).For(v => v.Enabled).ByCombining(ValueCombiners.And, (vm => vm.NotBusy), (vm => vm.InstantSharingAvailable));

            set.Apply();
        }
    }
}
