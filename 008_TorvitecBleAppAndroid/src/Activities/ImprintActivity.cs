/*
 * Shows the imprint page, in portrait only. Its action-bar title, version and build-version
 * labels, API endpoint label and HTML imprint text are all bound to ImprintViewModel.
 * UpdateViewReferences caches the views from the ImprintPage layout, and CreateBindings then wires
 * those cached fields, so it depends on them being filled first.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Views;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities
{
    [MvxActivityPresentation]
    [Register("eu.torvitec.ast.telnotra.ImprintActivity")]
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme", Exported = false)]
    public class ImprintActivity : BindingActivity<ImprintViewModel>
    {
        private TextView _appVersionTextView;
        private TextView _appBuildVersionTextView;
        private TextView _apiEndpointTextView;
        private BindableWebView _imprintText;

        protected override int ContentLayout => Resource.Layout.ImprintPage;

        public ImprintActivity() { }
        /// <summary>
        /// Used when the runtime wraps an existing Java instance; it only forwards the handle and
        /// its ownership to the base class.
        /// </summary>
        public ImprintActivity(IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership) { }

        protected override void UpdateViewReferences()
        {
            _appVersionTextView = SafeFindViewById<TextView>(Resource.Id.app_version_text_view);
            _appBuildVersionTextView = SafeFindViewById<TextView>(Resource.Id.app_build_version_text_view);
            _apiEndpointTextView = SafeFindViewById<TextView>(Resource.Id.api_endpoint_text_view);
            // The web view is found by the framework's own text1 id, not by an app resource id, so
            // the layout must give it that id.
            _imprintText = SafeFindViewById<BindableWebView>(global::Android.Resource.Id.Text1);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<ImprintActivity, ImprintViewModel>(ViewModel);
            // The labels rely on the default binding target of a TextView, its text; the action
            // bar and the web view name their target properties explicitly.
            set.Bind(SupportActionBar).For(bar => bar.Title).To(vm => vm.Title);
            set.Bind(_appVersionTextView).To(vm => vm.Version);
            set.Bind(_appBuildVersionTextView).To(vm => vm.BuildVersion);
            set.Bind(_imprintText).For(t => t.Text).To(vm => vm.ImprintText);
            set.Bind(_apiEndpointTextView).To(vm => vm.ApiEndpointText);
            // Nothing is bound until Apply runs, so every Bind call must come before it.
            set.Apply();
        }
    }
}
