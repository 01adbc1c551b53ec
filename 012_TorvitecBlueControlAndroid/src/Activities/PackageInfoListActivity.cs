/*
 * Adapts BasePackageInfoListActivity to this app by supplying only its layout resource. The
 * attributes register it for activity presentation under the app theme, and it adds no behaviour
 * of its own.
 */
using Android.App;
using Android.Runtime;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Torvitec.App.Android.Activities;

namespace Torvitec.BlueControl.Android.Activities
{
    [MvxActivityPresentation]
    [Activity(Theme = "@style/AppTheme")]
    [Register("eu.obratix.customers.torvitec.bluecontrol.PackageInfoListActivity")]
    public class PackageInfoListActivity : BasePackageInfoListActivity
    {
        protected override int ContentLayout => Resource.Layout.activity_package_info_list;

        public PackageInfoListActivity()
        {
        }

        public PackageInfoListActivity(System.IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }
    }
}
