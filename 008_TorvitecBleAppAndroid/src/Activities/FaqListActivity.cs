/*
 * Portrait FAQ list screen that only supplies its layout and relies on BaseFaqListActivity for the
 * list behaviour.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Torvitec.App.Android.Activities;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// ParentActivity and the PARENT_ACTIVITY metadata both name ApplianceListActivity, so Up
    /// navigation returns there through either mechanism.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme", Exported = false, ParentActivity = typeof(ApplianceListActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "eu.torvitec.ast.telnotra.ApplianceListActivity")]
    [Register("eu.torvitec.ast.telnotra.FaqListActivity")]
    [MvxActivityPresentation]
    public class FaqListActivity : BaseFaqListActivity
    {
        /// <summary>
        /// The layout inflated by the base class, which must provide the views BaseFaqListActivity
        /// looks up.
        /// </summary>
        protected override int ContentLayout
        {
            get { return Resource.Layout.activity_faq_list; }
        }

        public FaqListActivity()
        {
        }

        /// <summary>
        /// Constructor the Xamarin runtime uses when wrapping an existing Java instance.
        /// </summary>
        public FaqListActivity(nint ptr, JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }
    }
}
