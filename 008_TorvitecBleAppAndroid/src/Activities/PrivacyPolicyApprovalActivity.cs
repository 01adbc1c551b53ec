/*
 * Shows a modal dialog that displays privacy policy text in a bindable web view, with a title, an
 * approval checkbox and a close button. OnCreate turns off the standard toolbar and keeps outside
 * touches from dismissing the dialog. After the views are looked up by id, they are bound to the
 * view model. The checkbox is bound both ways to ApprovePrivacyPolicy, and the button's click goes
 * to CloseCommand.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Microsoft.Extensions.Logging;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Views;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;


namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// tile dialog for the privacy policy approval display and appearance for the
    /// case that the user did not approve the current privacy policy. The dialog enforces the user
    /// to approve the privacy policy.
    /// </summary>
    [Activity(Theme = "@style/AppTheme.Dialog")]
    [Register("eu.torvitec.ast.telnotra.PrivacyPolicyApprovalActivity")]
    [MvxActivityPresentation]
    public class PrivacyPolicyApprovalActivity : BindingActivity<PrivacyPolicyApprovalViewModel>
    {
        protected TextView PrivacyPolicyApprovalTitle { get; set; }
        /// <summary>
        /// Holds the policy text, which is pushed into it through its bindable Text property.
        /// </summary>
        protected BindableWebView PrivacyPolicyApprovalWebView { get; set; }
        protected Button PrivacyPolicyApprovalButton { get; set; }
        protected CheckBox PrivacyPolicyApprovalCheckBox { get; set; }

        public PrivacyPolicyApprovalActivity()
        {
        }

        public PrivacyPolicyApprovalActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override int ContentLayout => Resource.Layout.PrivacyPolicyApprovalActivity;

        protected override void OnCreate(Bundle bundle)
        {
            // The flag is set before base.OnCreate, so it is already in place when the base setup
            // runs.
            HasToolbar = false;
            base.OnCreate(bundle);

            // on dialogs: don't finish dialog when screen outside of dialog gets touched.
            SetFinishOnTouchOutside(false);
        }

        protected override void UpdateViewReferences()
        {
            PrivacyPolicyApprovalTitle = SafeFindViewById<TextView>(Resource.Id.TextViewTitle);
            PrivacyPolicyApprovalWebView = SafeFindViewById<BindableWebView>(Resource.Id.PrivacyPolicyApprovalWebView);
            // The approval button is the view with id CloseButton in this layout, and it is wired
            // to CloseCommand.
            PrivacyPolicyApprovalButton = SafeFindViewById<Button>(Resource.Id.CloseButton);
            PrivacyPolicyApprovalCheckBox = SafeFindViewById<CheckBox>(Resource.Id.PrivacyPolicyApprovalCheckBox);
        }

        protected override void CreateBindings()
        {
            var bindingSet = this.CreateBindingSet<PrivacyPolicyApprovalActivity, PrivacyPolicyApprovalViewModel>(ViewModel);

            bindingSet.Bind(PrivacyPolicyApprovalTitle).For(t => t.Text).To(vm => vm.Title);
            // The web view's Text follows PrivacyPolicyText, so replacing that text in the view
            // model redraws the policy.
            bindingSet.Bind(PrivacyPolicyApprovalWebView).For(t => t.Text).To(vm => vm.PrivacyPolicyText);
            bindingSet.Bind(PrivacyPolicyApprovalCheckBox).For(v => v.Text).To(vm => vm.PrivacyPolicyApproveText);
            // Two-way binding: the user's tick writes back to ApprovePrivacyPolicy, and a value
            // set by the view model shows up in the box.
            bindingSet.Bind(PrivacyPolicyApprovalCheckBox).For(v => v.Checked).To(vm => vm.ApprovePrivacyPolicy).TwoWay();
            bindingSet.Bind(PrivacyPolicyApprovalButton).For(v => v.BindClick()).To(vm => vm.CloseCommand);
            bindingSet.Bind(PrivacyPolicyApprovalButton).For(v => v.Text).To(vm => vm.CloseText);
            // The six bindings above stay inactive until Apply is called.
            bindingSet.Apply();
        }
    }
}
