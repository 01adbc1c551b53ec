/*
 * Abstract activity that shows an FAQ view model's title in the action bar and its HTML string in
 * a web view. Subclasses supply the layout; UpdateViewReferences finds the views and
 * CreateBindings binds them. In BindingActivity.OnCreate the first runs before the second, so
 * WebView is already set when it is bound.
 */
using System;
using System.Linq.Expressions;
using AndroidX.AppCompat.App;
using Google.Android.Material.AppBar;
using Torvitec.App.Android.Bindings;
using Torvitec.App.Android.Views;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.ViewModels;
using MvvmCross.Platforms.Android.Views;

namespace Torvitec.App.Android.Activities
{
    public abstract class BaseFaqListActivity : BindingActivity<FaqListViewModel>
    {
        protected MaterialToolbar Toolbar { get; set; }
        protected BindableWebView WebView { get; set; }

        protected BaseFaqListActivity()
        {
        }

        protected BaseFaqListActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            Toolbar = this.SafeFindViewById<MaterialToolbar>(Resource.Id.toolbar);
            // The web view is looked up under the platform list id, not a custom id, so a subclass
            // layout must give its web view that id.
            WebView = this.SafeFindViewById<BindableWebView>(global::Android.Resource.Id.List);
        }

        protected override void CreateBindings()
        {
            var bindingSet = this.CreateBindingSet<BaseFaqListActivity, FaqListViewModel>(ViewModel);

            bindingSet.Bind(SupportActionBar)
                .For(t => t.Title)
                .To(vm => vm.Title);

            bindingSet.Bind(WebView)
                .For(t => t.Text)
                .To(vm => vm.HtmlString);

            // Lets scripts inside the bound HTML run.
            WebView.Settings.JavaScriptEnabled = true;

            bindingSet.Apply();
        }
    }
}
