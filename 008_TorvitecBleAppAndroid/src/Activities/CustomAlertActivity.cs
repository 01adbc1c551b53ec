/*
 * Shows a dialog with a bound title and cancel button and an HTML message in a WebView. The
 * WebView is built in code during CreateBindings, filled once from the view model's Message and
 * added to the layout's container. As a result, later changes to Message do not reach it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Text.Util;
using Android.Webkit;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities;

[MvxActivityPresentation]
[Activity(Theme = "@style/AppTheme.Dialog", Exported = false)]
[Register("eu.torvitec.ast.telnotra.CustomAlertActivity")]
public class CustomAlertActivity : BaseDialogActivity<CustomAlertViewModel>
{
    protected override int ContentLayout => Resource.Layout.custom_dialog_body;

    protected Button? CancelButton { get; set; }

    protected TextView? DialogTitle { get; set; }

    protected WebView? DialogMessage { get; set; }

    protected RelativeLayout? WebViewContainer { get; set; }

    public CustomAlertActivity()
    {
    }

    public CustomAlertActivity(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    protected override void UpdateViewReferences()
    {
        CancelButton       = FindViewById<Button>(Resource.Id.dialog_button_cancel);
        DialogTitle        = FindViewById<TextView>(Resource.Id.dialog_title);
        WebViewContainer   = FindViewById<RelativeLayout>(Resource.Id.webview_container);
    }

    protected override void CreateBindings()
    {
        var bindingSet = this.CreateBindingSet<CustomAlertActivity, CustomAlertViewModel>(ViewModel);

        bindingSet.Bind(DialogTitle).To(vm => vm.Title);
        // The button's text and its click both come from the view model, and the ! assumes
        // UpdateViewReferences found the button.
        bindingSet.Bind(CancelButton!).For(v => v.BindText()).To(vm => vm.CancelText);
        bindingSet.Bind(CancelButton!).For(v => v.BindClick()).To(vm => vm.CancelCommand);

        // This WebView is not taken from the layout but created here. If the container was not
        // found, the WebView is simply not added anywhere.
        DialogMessage = new WebView(this);
        DialogMessage.LoadData(ViewModel.Message, "text/html", "utf-8");
        WebViewContainer?.AddView(DialogMessage);

        bindingSet.Apply();
    }
}
