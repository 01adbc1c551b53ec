/*
 * Displays one in-app message in a portrait page. The message type drives both the action-bar
 * title and an icon through converters. The title and timestamp are bound directly from
 * InAppMessageDetailViewModel. The body goes into a bindable web view, which receives both the
 * message text and a URL extracted by the view model. UpdateViewReferences caches the views and
 * CreateBindings uses them, so it needs the lookups done first.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Views;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.ViewModels.InAppMessage;
using Torvitec.BleApp.Android.Converters;
using Torvitec.BleApp.Core.Converters;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities
{
    [MvxActivityPresentation]
    [Register("eu.torvitec.ast.telnotra.InAppMessageDetailActivity")]
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme", Exported = false)]
    public class InAppMessageDetailActivity : BindingActivity<InAppMessageDetailViewModel>
    {
        public InAppMessageDetailActivity()
        {

        }

        public InAppMessageDetailActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        protected override int ContentLayout => Resource.Layout.InAppMessageDetailPage;

        protected ImageView Icon { get; set; }
        protected TextView MessageTitle { get; set; }
        protected TextView TimeStamp { get; set; }
        protected BindableWebView WebView { get; set; }

        protected override void UpdateViewReferences()
        {
            // The base class does its own view lookups first; the page-specific views are cached
            // after that.
            base.UpdateViewReferences();

            Icon = SafeFindViewById<ImageView>(Resource.Id.inapp_message_detail_list_item_type);
            MessageTitle = SafeFindViewById<TextView>(Resource.Id.inapp_message_detail_list_item_title);
            TimeStamp = SafeFindViewById<TextView>(Resource.Id.inapp_message_detail_list_item_timestamp);
            WebView = SafeFindViewById<BindableWebView>(Resource.Id.inapp_message_detail_list_item_text);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<InAppMessageDetailActivity, InAppMessageDetailViewModel>(ViewModel);

            // Both bindings are OneWay, so the title and icon only follow the view model's Type;
            // nothing is written back from the views.
            set.Bind(SupportActionBar).For(t => t.Title).To(vm => vm.Type).WithConversion(new InAppMessageTypeToTitleConverter()).OneWay();
            set.Bind(Icon).For(i => i.BindDrawableName()).To(vm => vm.Type).WithConversion(new AndroidInAppMessageTypeToIconConverter()).OneWay();

            set.Bind(MessageTitle).To(vm => vm.MessageTitle);
            set.Bind(TimeStamp).To(vm => vm.TimeStamp);

            set.Bind(WebView).For(t => t.Text).To(vm => vm.Text);
            // The same web view gets two bindings: one for the raw message text and one for the
            // URL the view model extracted from it.
            set.Bind(WebView).For(v => v.RequestUrl).To(vm => vm.ExtractedUrl);
            // JavaScript is switched on directly on the web view rather than through a binding,
            // and this happens before Apply pushes the first bound values.
            WebView.Settings.JavaScriptEnabled = true;

            set.Apply();
        }
    }
}
