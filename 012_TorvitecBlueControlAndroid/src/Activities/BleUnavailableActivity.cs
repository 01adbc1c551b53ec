/*
 * Shows a dialog while Bluetooth is unavailable during a connection. It fills its text and buttons
 * from the view model's current warning and sizes itself to full width. The resolve button is
 * visible only when the warning is user-resolvable, and it runs the warning's own command. Cancel
 * runs the view model's cancel command.
 */
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Core.Bluetooth;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BlueControl.Android.Activities
{
	/// <summary>
	/// Dialog shown while Bluetooth is not available during a connection: the warning, the way to
	/// resolve it and the button that disconnects. The view model closes it once Bluetooth is back.
	/// </summary>
	[Activity(Theme = "@style/AppTheme.Dialog")]
	[Register("com.example.bluecontrol.BleUnavailableActivity")]
	[MvxActivityPresentation]
	public class BleUnavailableActivity : BaseDialogActivity<BleUnavailableViewModel>
	{
		protected override int ContentLayout => Resource.Layout.view_ble_unavailable;

		protected TextView WarningText { get; set; }
		protected Button ResolveButton { get; set; }
		protected Button CancelButton { get; set; }

		public BleUnavailableActivity()
		{
		}

		public BleUnavailableActivity(System.IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership)
		{
		}

		protected override void OnCreate(global::Android.OS.Bundle bundle)
		{
			base.OnCreate(bundle);
			// Full screen width and only as tall as the content.
			Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
		}

		protected override void UpdateViewReferences()
		{
			// Looks up the views that CreateBindings binds to, each by its id in the content
			// layout.
			WarningText = SafeFindViewById<TextView>(Resource.Id.BluetoothErrorDescription);
			ResolveButton = SafeFindViewById<Button>(Resource.Id.BluetoothErrorButton);
			CancelButton = SafeFindViewById<Button>(Resource.Id.cancelButton);
		}

		protected override void CreateBindings()
		{
			base.CreateBindings();

			var set = this.CreateBindingSet<BleUnavailableActivity, BleUnavailableViewModel>(ViewModel);

			set.Bind(WarningText).To(vm => vm.BleAvailability.CurrentWarning.Message);
			// BindVisible shows or hides the button; the cast boxes the bool so the expression
			// fits an object-typed source.
			set.Bind(ResolveButton).For(v => v.BindVisible()).To(vm => (object)vm.BleAvailability.CurrentWarning.UserResolvable);
			set.Bind(ResolveButton).For(v => v.Text).To(vm => vm.BleAvailability.CurrentWarning.ResolveMessage);
			set.Bind(ResolveButton).To(vm => vm.BleAvailability.CurrentWarning.ResolveCommand);
			set.Bind(CancelButton).To(vm => vm.CancelCommand);

			// The bindings described above take effect only when the set is applied.
			set.Apply();
		}
	}
}
