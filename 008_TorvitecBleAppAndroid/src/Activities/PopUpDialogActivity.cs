/*
 * Shows a yes/no style popup whose title, message and button captions all come from the bound view
 * model, plus a checkbox tied to that view model's ShowPopup flag. View lookups come first:
 * CreateBindings uses the fields that UpdateViewReferences fills in, so the bindings can only be
 * created after those fields are set.
 */
using System;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// Exported = false keeps other apps from starting this activity; the dialog theme makes it
    /// show as a window over the previous screen.
    /// </summary>
    [Activity(Exported = false, Theme = "@style/AppTheme.Dialog")]
    [Register("eu.torvitec.ast.telnotra.PopUpDialogActivity")]
    [MvxActivityPresentation]
    public class PopUpDialogActivity :
        BaseDialogActivity<PopUpViewModel>
    {
        protected override int ContentLayout => Resource.Layout.PopUpDialogActivity;
        protected Button LoginButton { get; set; }
        protected Button CancelButton { get; set; }
        protected TextView DialogTitle { get; set; }
        protected TextView DialogMessage { get; set; }
        protected CheckBox DoNotShowAgainCheckBox { get; set; }

        public PopUpDialogActivity()
        {
        }

        /// <summary>
        /// Android uses this constructor when it wraps an existing Java-side instance; the handle
        /// and its ownership are handed to the base class.
        /// </summary>
        public PopUpDialogActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void UpdateViewReferences()
        {
            // FindViewById returns null when the id is not present in the current content layout.
            CancelButton = FindViewById<Button>(Resource.Id.CancelButton);
            LoginButton = FindViewById<Button>(Resource.Id.LoginButton);
            DoNotShowAgainCheckBox = FindViewById<CheckBox>(Resource.Id.DoNotShowAgainCheckBox);
            DialogTitle = FindViewById<TextView>(Resource.Id.DialogTitle);
            DialogMessage = FindViewById<TextView>(Resource.Id.DialogMessage);
        }

        protected override void CreateBindings()
        {
            var bindingSet = this.CreateBindingSet<PopUpDialogActivity, PopUpViewModel>(ViewModel);
            bindingSet.Bind(DialogTitle).To(vm => vm.Title);
            bindingSet.Bind(DialogMessage).To(vm => vm.Message);
            // Each button gets two separate bindings on the same view: one here for its caption
            // and one below for its click command.
            bindingSet.Bind(LoginButton).For(v => v.BindText()).To(vm => vm.SubmitText);
            bindingSet.Bind(CancelButton).For(v => v.BindText()).To(vm => vm.CancelText);
            bindingSet.Bind(LoginButton).For(v => v.BindClick()).To(vm => vm.SubmitCommand);
            bindingSet.Bind(CancelButton).For(v => v.BindClick()).To(vm => vm.CancelCommand);
            // TwoWay means ticking or unticking the box writes back to ShowPopup, and later
            // changes to ShowPopup update the box.
            bindingSet.Bind(DoNotShowAgainCheckBox).For(v => v.Checked).To(vm => vm.ShowPopup).TwoWay();
            // None of the bindings declared above take effect until Apply is called.
            bindingSet.Apply();
        }
    }
}
