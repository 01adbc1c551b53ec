/*
 * Shows a portrait legal-information page whose five rows open other pages through navigation
 * commands on the bound view model, and which displays the app version as text. The base activity
 * inflates the layout named by ContentLayout. UpdateViewReferences then stores the views in the
 * properties, and CreateBindings wires those properties to the view model. The lookups must run
 * before the bindings, because each Bind call takes the view the property holds at that moment.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;

using AndroidX.AppCompat.Widget;

using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// Preserve(AllMembers) keeps members that are reached only through reflection, such as the
    /// binding targets, from being removed by the linker.
    /// </summary>
    [Preserve(AllMembers = true)]
    [Activity(Exported = false, Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.SensorPortrait)]
    [Register("eu.torvitec.ast.telnotra.LegalInfoActivity")]
    [MvxActivityPresentation]
    public class LegalInfoActivity : BindingActivity<LegalInfoViewModel>
    {
        #region Overrides of BindingActivity<LegalInfoViewModel>

        #region Overrides of BaseActivity<LegalInfoViewModel>

        /// <summary>
        /// The base class inflates this layout, so every id looked up in UpdateViewReferences must
        /// exist in page_legalinfo.
        /// </summary>
        protected override int ContentLayout => Resource.Layout.page_legalinfo;

        #endregion

        #endregion

        protected RelativeLayout PrivacyCell { get; set; }

        protected RelativeLayout PrivacyPolicyAgreementCell { get; set; }

        protected RelativeLayout LicensesCell { get; set; }

        protected RelativeLayout ImprintCell { get; set; }

        protected RelativeLayout TermsOfUseCell { get; set; }

        protected TextView AppVersion { get; set; }

        public LegalInfoActivity()
        {
        }

        public LegalInfoActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        #region Overrides of BindingActivity<LegalInfoViewModel>

        /// <inheritdoc />
        protected override void UpdateViewReferences()
        {
            // The base lookups run first, so any views the base class resolves are in place before
            // this page's own.
            base.UpdateViewReferences();

            // Each row is a whole RelativeLayout that acts as a tap target, so the row itself gets
            // the click binding rather than a label inside it.
            PrivacyCell = SafeFindViewById<RelativeLayout>(Resource.Id.page_legalinfo_cell_privacy);
            PrivacyPolicyAgreementCell = SafeFindViewById<RelativeLayout>(Resource.Id.page_legalinfo_cell_privacypolicyagreement);
            LicensesCell = SafeFindViewById<RelativeLayout>(Resource.Id.page_legalinfo_cell_licenses);
            ImprintCell = SafeFindViewById<RelativeLayout>(Resource.Id.page_legalinfo_cell_imprint);
            TermsOfUseCell = SafeFindViewById<RelativeLayout>(Resource.Id.page_legalinfo_cell_termsofuse);
            AppVersion = SafeFindViewById<TextView>(Resource.Id.page_version_info_version_name);
        }

        #region Overrides of BindingActivity<LegalInfoViewModel>

        /// <inheritdoc />
        protected override void CreateBindings()
        {
            // The set collects bindings against ViewModel, and none of them take effect until
            // Apply runs at the end.
            var set = this.CreateBindingSet(ViewModel);

            set.Bind(SupportActionBar).For(bar => bar.Title).To(vm => vm.Title);

            // BindClick makes a tap anywhere on the row execute the command.
            set.Bind(PrivacyCell).For(v => v.BindClick()).To(vm => vm.NavigateToPrivacyCommand);

            set.Bind(PrivacyPolicyAgreementCell).For(v => v.BindClick()).To(vm => vm.NavigateToPrivacyAgreementCommand);

            set.Bind(LicensesCell).For(v => v.BindClick()).To(vm => vm.NavigateToLicenseInfoCommand);

            set.Bind(ImprintCell).For(v => v.BindClick()).To(vm => vm.NavigateToImprintCommand);

            set.Bind(TermsOfUseCell).For(v => v.BindClick()).To(vm => vm.NavigateToTermsOfUseCommand);

            // With no For clause, the TextView's default binding target, its text, receives
            // AppVersion.
            set.Bind(AppVersion).To(vm => vm.AppVersion);

            set.Apply();
        }

        #endregion

        #endregion
    }
}
