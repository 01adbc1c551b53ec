/*
 * Shows an imprint screen: the app version, the build version and imprint text in a
 * BindableWebView, with the action bar title taken from ImprintViewModel. UpdateViewReferences
 * fills the three view fields, and CreateBindings then binds them and the support action bar to
 * the view model. These fields are what the bindings target, so the lookups have to happen first.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Extensions;
using Torvitec.App.Android.Views;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.ViewModels;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BlueControl.Android.Activities
{
    [MvxActivityPresentation]
    [Activity(Theme = "@style/AppTheme")]
    [Register("eu.obratix.customers.torvitec.bluecontrol.ImprintActivity")]
    public class ImprintActivity : BindingActivity<ImprintViewModel>
    {
        private TextView _appVersionTextView;
        private TextView _appBuildVersionTextView;
        private BindableWebView _imprintText;

        protected override int ContentLayout => Resource.Layout.activity_imprint;

        public ImprintActivity()
        {
        }

        /// <summary>
        /// Lets the Android runtime build a managed wrapper around an existing Java object, as the
        /// JNI handle and ownership arguments describe.
        /// </summary>
        public ImprintActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }
        
        protected override void UpdateViewReferences()
        {
            _appVersionTextView = SafeFindViewById<TextView>(Resource.Id.appVersionTextView);
            _appBuildVersionTextView = SafeFindViewById<TextView>(Resource.Id.appBuildVersionTextView);
            _imprintText = SafeFindViewById<BindableWebView>(Resource.Id.imprintText);
        }


        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<ImprintActivity, ImprintViewModel>(ViewModel);

            // The binding targets the Title property of the support action bar, so the screen
            // title follows the view model.
            set.Bind(SupportActionBar).For(bar => bar.Title).To(vm => vm.Title);

            set.Bind(_appVersionTextView).To(vm => vm.Version);
            set.Bind(_appBuildVersionTextView).To(vm => vm.BuildVersion);

            // The imprint text is bound through the web view's own Text property, not through a
            // default target.
            set.Bind(_imprintText).For(t => t.Text).To(vm => vm.ImprintText);

            set.Apply();
        }
    }
}
