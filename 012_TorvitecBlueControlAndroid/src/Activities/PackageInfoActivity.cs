/*
 * Adapts BasePackageInfoActivity to this app by supplying its layout resource and using the
 * localized Strings.LicensesViewEmpty text as the placeholder license; all other behaviour comes
 * from the base class.
 */
using Android.App;
using Android.Runtime;
using Torvitec.App.Android.Activities;
using Torvitec.BlueControl.Core.Localization;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BlueControl.Android.Activities
{
    [MvxActivityPresentation]
    [Activity(Theme = "@style/AppTheme")]
    [Register("eu.obratix.customers.torvitec.bluecontrol.PackageInfoActivity")]
    public class PackageInfoActivity : BasePackageInfoActivity
    {
        protected override int ContentLayout => Resource.Layout.activity_package_info;
        protected override string PlaceholderLicense => Strings.LicensesViewEmpty;

        public PackageInfoActivity()
        {
        }

        /// <summary>
        /// Runtime constructor for wrapping an existing Java instance.
        /// </summary>
        public PackageInfoActivity(System.IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }
    }
}
