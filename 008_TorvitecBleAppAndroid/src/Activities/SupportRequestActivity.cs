/*
 * Portrait-only support screen that finds its views and binds them to SupportRequestViewModel. It
 * binds the toolbar title, the description and address texts, the send button command, and the
 * image, chosen by drawable name. A long press on the image runs a separate develop-request
 * command.
 */
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// Presented by MvvmCross as a full activity, not exported to other apps, and locked to
    /// portrait by sensor.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(Theme = "@style/AppTheme", Exported = false, ScreenOrientation = ScreenOrientation.SensorPortrait)]
    [Register("eu.torvitec.ast.telnotra.SupportRequestActivity")]
    public class SupportRequestActivity : BindingActivity<SupportRequestViewModel>
    {
        /// <summary>
        /// The layout must contain the ids looked up in UpdateViewReferences.
        /// </summary>
        protected override int ContentLayout => Resource.Layout.activity_support_request;

        protected Button SendButton { get; set; }

        protected TextView SupportDescription { get; set; }

        protected TextView EmailDescription { get; set; }

        protected ImageView SupportImage { get; set; }

        protected TextView EmailAddress { get; set; }

        public SupportRequestActivity()
        {
        }

        public SupportRequestActivity(IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        /// <summary>
        /// All five views are looked up with SafeFindViewById before CreateBindings uses them.
        /// </summary>
        protected override void UpdateViewReferences()
        {
            SendButton = SafeFindViewById<Button>(Resource.Id.sendButton);
            SupportDescription = SafeFindViewById<TextView>(Resource.Id.supportDescription);
            EmailDescription = SafeFindViewById<TextView>(Resource.Id.emailDescription);
            SupportImage = SafeFindViewById<ImageView>(Resource.Id.supportImage);
            EmailAddress = SafeFindViewById<TextView>(Resource.Id.emailAddress);
        }

        protected override void CreateBindings()
        {
            MvxFluentBindingDescriptionSet<SupportRequestActivity, SupportRequestViewModel> bindings = this.CreateBindingSet<SupportRequestActivity, SupportRequestViewModel>(ViewModel);

            bindings.Bind(SupportActionBar).For(t => t.Title).To(ViewModel => ViewModel.Title);
            // SupportDescription shows the view model's EmailDescription text.
            bindings.Bind(SupportDescription).For(t => t.Text).To(vm => vm.EmailDescription);
            // The send button invokes SendRequest; the binding is one-way from view model to
            // button.
            bindings.Bind(SendButton).To(vm => vm.SendRequest).OneWay();
            // BindDrawableName sets the image from the resource name held in ImageName.
            bindings.Bind(SupportImage).For(i => i.BindDrawableName()).To(vm => vm.ImageName);
            bindings.Bind(EmailAddress).For(t => t.Text).To(vm => vm.SupportRequestEmailAddress);

            // A long press on the same image triggers SendDevelopRequest, separate from the send
            // button.
            bindings.Bind(SupportImage).For(i => i.BindLongClick()).To(vm => vm.SendDevelopRequest);

            bindings.Apply();
        }
    }
}
