/*
 * Shows the detail page for one package's information in portrait. Up navigation returns to
 * PackageInfoListActivity, declared both as ParentActivity and as support-library meta-data naming
 * the registered Java class. BasePackageInfoActivity supplies the rest of the behavior, while this
 * class names the layout and supplies the web view.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.Runtime;

using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Views;
using Torvitec.App.Core.Binding.BindingContext;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities
{
    [Activity(Exported = false, Theme = "@style/AppTheme", ParentActivity = typeof(PackageInfoListActivity), ScreenOrientation = ScreenOrientation.SensorPortrait)]
    [MvxActivityPresentation]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "eu.torvitec.ast.telnotra.PackageInfoListActivity")]
    [Register("eu.torvitec.ast.telnotra.PackageInfoActivity")]
    public class PackageInfoActivity : BasePackageInfoActivity
    {

        #region Overrides of BindingActivity<PackageInfoViewModel>

        #region Overrides of BaseActivity<PackageInfoViewModel>

        /// <summary>
        /// The base class inflates page_packageinfo, which must contain page_packageinfo_webview.
        /// </summary>
        protected override int ContentLayout => Resource.Layout.page_packageinfo;

        #endregion

        #endregion

        public PackageInfoActivity()
        {
        }

        public PackageInfoActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            // The base lookups run first, and the web view from this layout is then stored in the
            // inherited WebView property for the base class to use.
            base.UpdateViewReferences();
            WebView = SafeFindViewById<BindableWebView>(Resource.Id.page_packageinfo_webview);
        }

    }
}
