/*
 * Shows one text page in portrait, taking both the action bar title and the content of a web view
 * from the bound view model. UpdateViewReferences resolves the web view first, and CreateBindings
 * then binds it.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.Runtime;

using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Views;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels.LegalNotice;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities
{
	[Preserve(AllMembers = true)]
	[Activity(Exported = false, Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.SensorPortrait)]
	[Register("eu.torvitec.ast.telnotra.LegalNoticeActivity")]
	[MvxActivityPresentation]
	public class LegalNoticeActivity : BindingActivity<LegalNoticeViewModel>
	{
		public LegalNoticeActivity()
		{
		}

		public LegalNoticeActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
		{
		}

#region Overrides of BindingActivity<LegalNoticeViewModel>

#region Overrides of BaseActivity<LegalNoticeViewModel>

		protected override int ContentLayout => Resource.Layout.page_legalnotice;

#endregion

		/// <summary>
		/// This web view's Text property is what CreateBindings binds, so the lookup must succeed
		/// before bindings are created.
		/// </summary>
		private BindableWebView PrivacyWebView { get; set; }

		protected override void UpdateViewReferences()
		{
			// The lookup uses the platform id Android.Resource.Id.Text1, not an app id, so
			// page_legalnotice must give the web view that id.
			PrivacyWebView = SafeFindViewById<BindableWebView>(global::Android.Resource.Id.Text1);
		}

		protected override void CreateBindings()
		{
			var set = this.CreateBindingSet(ViewModel);

			set.Bind(SupportActionBar).For(bar => bar.Title).To(vm => vm.Title);

			// The view model's Text becomes the web view's content through the view's bindable
			// Text property.
			set
                .Bind(PrivacyWebView)
                .For(t => t.Text)
                .To(vm => vm.Text);

			set.Apply();
        }

#endregion
	}
}
