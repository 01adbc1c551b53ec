/*
 * Shows a full-width dialog after a connection is lost, offering reconnect and disconnect buttons
 * with a progress indicator. The buttons and progress bar found in UpdateViewReferences are the
 * targets that CreateBindings wires to the view model's commands and IsBusy flag, so those lookups
 * must have run before the bindings are built.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Core.Connection;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BlueControl.Android.Activities
{
	[Activity(Theme = "@style/AppTheme.Dialog")]
	[Register("com.example.bluecontrol.ConnectionLostActivity")]
	[MvxActivityPresentation]
	public class ConnectionLostActivity : BaseDialogActivity<ConnectionLostViewModel>
	{
		protected override int ContentLayout => Resource.Layout.view_connection_lost;

		protected Button PrimaryButton { get; set; }
		protected Button SecondaryButton { get; set; }
		protected ProgressBar ActivityIndicator { get; set; }

		public ConnectionLostActivity()
		{
		}

		public ConnectionLostActivity(System.IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership)
		{
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// Stretches the dialog window to the full screen width, while its height still follows
			// the layout's content.
			Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
		}

		protected override void UpdateViewReferences()
		{
			// Looks the views up by the platform's built-in button1, button2 and progress ids, so
			// the layout must declare its views with those framework ids.
			PrimaryButton = SafeFindViewById<Button>(global::Android.Resource.Id.Button1);
			SecondaryButton = SafeFindViewById<Button>(global::Android.Resource.Id.Button2);
			ActivityIndicator = SafeFindViewById<ProgressBar>(global::Android.Resource.Id.Progress);
		}

		protected override void CreateBindings()
		{
			base.CreateBindings();

			var set = this.CreateBindingSet<ConnectionLostActivity, ConnectionLostViewModel>(ViewModel);

			// Each button runs the bound command when tapped, so the view model decides what
			// reconnecting or disconnecting does.
			set.Bind(PrimaryButton).To(vm => vm.ReconnectCommand).OneWay();
			set.Bind(SecondaryButton).To(vm => vm.DisconnectCommand).OneWay();

			// IsBusy is mapped to Invisible rather than Gone, so the indicator keeps its space and
			// the dialog layout does not shift as the busy state toggles.
			set.Bind(ActivityIndicator)
				.For(v => v.Visibility)
				.To(vm => vm.IsBusy)
				.WithDictionaryConversion(new Dictionary<bool, ViewStates> {
					[true] = ViewStates.Visible,
					[false] = ViewStates.Invisible }
				);

			set.Apply();
		}
	}
}
