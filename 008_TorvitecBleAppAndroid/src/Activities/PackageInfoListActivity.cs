/*
 * Shows the list of package information entries in portrait, with up navigation to
 * ApplianceListActivity declared both as ParentActivity and as support-library meta-data.
 * BasePackageInfoListActivity supplies all the behavior; this class only names the layout and
 * registers the activity under its Java name.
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
    [Activity(Exported = false, Theme = "@style/AppTheme", ParentActivity = typeof(ApplianceListActivity), ScreenOrientation = ScreenOrientation.SensorPortrait)]
    [MvxActivityPresentation]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "eu.torvitec.ast.telnotra.ApplianceListActivity")]
    [Register("eu.torvitec.ast.telnotra.PackageInfoListActivity")]
    public class PackageInfoListActivity : BasePackageInfoListActivity
    {

        #region Overrides of BindingActivity<PackageInfoListViewModel>

        #region Overrides of BaseActivity<PackageInfoListViewModel>

        /// <summary>
        /// The base class inflates page_packageinfolist, so the layout must contain every view that
        /// BasePackageInfoListActivity looks up.
        /// </summary>
        protected override int ContentLayout => Resource.Layout.page_packageinfolist;

        #endregion


        #endregion

        public PackageInfoListActivity()
        {
        }

        public PackageInfoListActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

    }
}
