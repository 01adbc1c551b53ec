/*
 * A device settings screen that binds its views to the view model and turns view-model
 * interactions into dialogs. UpdateViewReferences looks up the views and fills the properties that
 * CreateBindings then binds, so the lookups must happen before the bindings. A rename request
 * opens a text prompt, whose result goes to SetDeviceNameCommand. A gate-type request opens a
 * single-choice dialog, whose pick goes to SetGateTypeCommand. The open gate-type dialog is held
 * in one field, which is cleared on dismiss, on pause and before a new request.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android;
using Torvitec.App.Android.Extensions;
using Torvitec.App.Core.Binding;
using Torvitec.BleApp.Android.Converters;
using Torvitec.BleApp.Android.Presenters.Attributes;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using Torvitec.BleApp.Core.ViewModels.TabOverview;
using Torvitec.Core.Input;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;

namespace Torvitec.BleApp.Android.Fragments
{
	[TranslatedTabLayoutPresentation("taboverview_settings_title", Resource.Drawable.telnotra_tab_settings, Resource.Id.tabLayout, 2131297149, typeof(TabOverviewViewModel))]
	[Register("eu.torvitec.ast.telnotra.ApplianceSettingsSilentDrive2Fragment")]
	public class
		ApplianceSettingsSilentDrive2Fragment : SelectableValueBindingFragment<
			ApplianceSettingsSilentDrive2ViewModel>
	{
		/// <summary>
		/// Token from WeakSubscribe for the rename interaction; it is disposed when the interaction
		/// is replaced and in UnsubscribeInteractions.
		/// </summary>
		private IDisposable
			_renameDeviceInteractionSubscription;

		private IMvxInteraction<SelectableValueCollection>
			_changeGateTypeInteraction;

		/// <summary>
		/// The gate-type dialog now on screen, or null; at most one is referenced at a time.
		/// </summary>
		private AlertDialog _changeGateTypeDialog;
		private IDisposable _changeGateTypeDialogDismissSubscription;

		public IMvxInteraction<SelectableValueCollection> ChangeGateTypeInteraction
		{
			get => _changeGateTypeInteraction;
			// Detaches the handler from the old interaction before attaching to the new one, so
			// rebinding never leaves two handlers; assigning null only detaches.
			set
			{
				if (_changeGateTypeInteraction != null)
				{
					_changeGateTypeInteraction.Requested -= OnChangeGateTypeRequested;
				}

				_changeGateTypeInteraction = value;

				if (_changeGateTypeInteraction != null)
				{
					_changeGateTypeInteraction.Requested += OnChangeGateTypeRequested;
				}
			}
		}


		/// <summary>
		/// Hides the base member; the getter always returns null, so the binding only writes it,
		/// and the setter swaps the weak subscription.
		/// </summary>
		public new IMvxInteraction<string> RenameDeviceInteraction
		{
			get => null;
			set
			{
				// The old subscription is dropped first, so an interaction that was replaced can
				// no longer open a prompt.
				_renameDeviceInteractionSubscription?.Dispose();

				if (value != null)
				{
					_renameDeviceInteractionSubscription = value.WeakSubscribe(OnRenameDeviceRequested);
				}
			}
		}

		protected ViewGroup ContentView { get; set; }

		protected RelativeLayout DeviceNameCell { get; set; }
		protected TextView DeviceNameValue { get; set; }

		protected RelativeLayout SetTimeCell { get; set; }
		protected ProgressBar UpdatingTimeIndicator { get; set; }
		protected ImageView UpdatingTimeIcon { get; set; }
		protected TextView TimeDetail { get; set; }

		protected TextView GeneralGroupTitle { get; set; }
		protected TextView ActionsGroupTitle { get; set; }

		protected Switch NotificationsSwitch { get; set; }
		protected RelativeLayout NotificationCell { get; set; }
		protected TextView NotificationGroupTitle { get; set; }

		protected Switch VibrationSwitch { get; set; }
		protected RelativeLayout VibrationCell { get; set; }
		protected RelativeLayout VibrationExternalCell { get; set; }


		protected MvxRecyclerView ChannelsRecyclerView { get; set; }

		protected MvxRecyclerView DeviceParameterRecyclerView { get; set; }
		protected TextView DeviceParameterTitle { get; set; }
		protected LinearLayout DeviceParameterCell { get; private set; }

		protected AndroidX.ConstraintLayout.Widget.ConstraintLayout BetaInfoBox { get; set; }
		protected TextView BetaInfoText { get; set; }

		protected override int ContentLayout => Resource.Layout.fragment_tab_settingssilentdrive2;

		protected ViewGroup GateTypeCell { get; set; }
		protected ImageView GateTypeIcon { get; set; }
		protected TextView GateTypeValue { get; set; }

		public ApplianceSettingsSilentDrive2Fragment()
		{
		}

		public ApplianceSettingsSilentDrive2Fragment(IntPtr ptr, JniHandleOwnership ownership)
			: base(ptr, ownership)
		{
		}

		/// <summary>
		/// Each lookup that finds no view with its id leaves its property null, and CreateBindings
		/// would then bind against null.
		/// </summary>
		protected override void UpdateViewReferences()
		{
			base.UpdateViewReferences();

			ContentView = FindViewById<ViewGroup>(Resource.Id.contentView);

			DeviceNameCell = FindViewById<RelativeLayout>(Resource.Id.deviceNameCell);
			DeviceNameValue = FindViewById<TextView>(Resource.Id.deviceNameValue);

			GeneralGroupTitle = FindViewById<TextView>(Resource.Id.generalGroupTitle);
			ActionsGroupTitle = FindViewById<TextView>(Resource.Id.actionsGroupTitle);

			UpdatingTimeIndicator = FindViewById<ProgressBar>(Resource.Id.updatingTimeIndicator);
			SetTimeCell = FindViewById<RelativeLayout>(Resource.Id.setTimeCell);
			UpdatingTimeIcon = FindViewById<ImageView>(Resource.Id.updatingTimeIcon);
			TimeDetail = FindViewById<TextView>(Resource.Id.timeDetail);

			// The channel list uses the platform's built-in list id rather than an app resource
			// id.
			ChannelsRecyclerView = FindViewById<MvxRecyclerView>(global::Android.Resource.Id.List);

			DeviceParameterRecyclerView = FindViewById<MvxRecyclerView>(Resource.Id.parameterRecyclerView);
			DeviceParameterTitle = FindViewById<TextView>(Resource.Id.parameterRecyclerViewTitle);
			DeviceParameterCell = FindViewById<LinearLayout>(Resource.Id.deviceParameterCell);

			GateTypeCell = FindViewById<ViewGroup>(Resource.Id.gateTypeCell);
			GateTypeIcon = FindViewById<ImageView>(Resource.Id.gateTypeIcon);
			GateTypeValue = FindViewById<TextView>(Resource.Id.gateTypeValue);
		}

		protected override void CreateBindings()
		{
			base.CreateBindings();

			// Supplies the translator that turns GateType values into display labels for
			// GateTypeValue.
			var labelBuilder = ViewModel.Label;

			MvxFluentBindingDescriptionSet<ApplianceSettingsSilentDrive2Fragment, ApplianceSettingsSilentDrive2ViewModel> set
				= this.CreateBindingSet<ApplianceSettingsSilentDrive2Fragment, ApplianceSettingsSilentDrive2ViewModel>();

			set.Bind(Toolbar).For(t => t.Title).To(vm => vm.Title);
			set.Bind(BusyIndicator).For(v => v.BindVisible()).To(vm => vm.Busy);

			set.Bind(BusyMask).For(v => v.BindVisible()).To(vm => vm.Busy);
			set.Bind(BusyLabel).To(vm => vm.BusyLabel);
			set.Bind(ErrorLabel).To(vm => vm.ErrorMessage);

			set.Bind(ErrorBox).For(v => v.BindVisible()).To(vm => vm.HasErrorMessage);
			set.Bind(ErrorShadow).For(v => v.BindVisible()).To(vm => vm.HasErrorMessage);

			set.Bind(DeviceNameCell).For(v => v.BindClick()).To(vm => vm.TriggerRenameDeviceCommand);
			set.Bind(DeviceNameValue).To(vm => vm.DeviceName);

			set.Bind(SetTimeCell).For(v => v.BindClick()).To(vm => vm.SetTimeCommand);
			set.Bind(UpdatingTimeIndicator).For(v => v.BindVisible()).To(vm => vm.IsUpdatingTimeState);

			// Negates IsUpdatingTimeState, so the icon and the progress indicator are never
			// visible together.
			set.Bind(UpdatingTimeIcon).For(v => v.BindVisible())
			   .ByCombining(Torvitec.App.Core.Binding.ValueCombiners.Not, vm => vm.IsUpdatingTimeState);

			set.Bind(TimeDetail).To(vm => vm.DeviceDate)
			   .WithConversion(new Torvitec.BleApp.Core.Converters.DateTimeToShortStringConverter(), null);

			// Maps true to full opacity and false to 0.3; together with the Clickable bindings,
			// cells the user may not change are dimmed and ignore taps.
			var alphaConverter = new Torvitec.App.Core.Converters.BooleanToFloatValueConverter(1f, 0.3f);

			set.Bind(SetTimeCell).For(v => v.Alpha).To(vm => vm.CanChangeDeviceSettings).WithConversion(alphaConverter, null);
			set.Bind(SetTimeCell).For(v => v.Clickable).To(vm => vm.CanChangeDeviceSettings);

			set.Bind(DeviceParameterCell).For(v => v.Alpha).To(vm => vm.CanChangeDeviceSettings).WithConversion(alphaConverter, null);
			set.Bind(DeviceParameterCell).For(v => v.Clickable).To(vm => vm.CanChangeDeviceSettings);

			// Without root access, the time and parameter cells are hidden entirely, whatever
			// their opacity.
			set.Bind(SetTimeCell).For(v => v.BindVisible()).To(vm => vm.HasRootAccess);
			set.Bind(DeviceParameterCell).For(v => v.BindVisible()).To(vm => vm.HasRootAccess);

			// The adapter is set before ItemsSource is bound, so the bound items are fed through
			// this adapter.
			ChannelsRecyclerView.Adapter = new Torvitec.App.Android.Adapters.RecyclerAdapter(BindingContext);
			set.Bind(ChannelsRecyclerView).For(a => a.ItemsSource).To(vm => vm.ChannelItems);

			// settings parameter recyclerview
			DeviceParameterRecyclerView.Adapter = new Torvitec.App.Android.Adapters.RecyclerAdapter(BindingContext);
			set.Bind(DeviceParameterRecyclerView).For(a => a.ItemsSource).To(vm => vm.DeviceParameterItems);

			set.Bind(GateTypeCell).For(a => a.BindVisible()).To(vm => vm.CanEditGateType);
			// The cell view itself is passed as the command parameter.
			set.Bind(GateTypeCell).For(v => v.BindClick()).To(vm => vm.TriggerChangeGateTypValueCommand).CommandParameter(GateTypeCell);
			set.Bind(GateTypeValue).To(vm => vm.GateType).WithConversion(labelBuilder.ValueTranslatorFor(typeof(GateType)));
			set.Bind(GateTypeIcon).For(i => i.BindDrawableName()).To(vm => vm.GateType).WithConversion(new AndroidGateTypeToIconConverter());

			// One-way bindings push the view model's interactions into the setters above, which
			// attach the handlers.
			set.Bind(this).For(t => t.DirectWarningInteraction).To(vm => vm.DirectWarningInteraction).OneWay();
			set.Bind(this).For(t => t.SelectValueInteraction).To(vm => vm.SelectValueInteraction).OneWay();
			set.Bind(this).For(t => t.RenameDeviceInteraction).To(vm => vm.RenameDeviceInteraction).OneWay();
			set.Bind(this).For(t => t.ChangeGateTypeInteraction).To(vm => vm.ChangeGateTypInteraction).OneWay();

			set.Apply();
		}

		/// <summary>
		/// Prefills the prompt with the current name from the interaction and routes the answer to
		/// OnRenameDeviceSubmitted.
		/// </summary>
		private void OnRenameDeviceRequested(object sender, MvxValueEventArgs<string> args)
		{
			UserDialogs.Instance.Prompt(
				new PromptConfig
				{
					Title = Strings.DeviceEditnameTitle,
					Message = Strings.DeviceEditnameDescription,
					Text = args.Value,
					InputType = Acr.UserDialogs.InputType.Name,
					IsCancellable = true,
					OnAction = OnRenameDeviceSubmitted,
					AndroidStyleId = Resource.Style.Material_Dialog_4,
				});
		}

		/// <summary>
		/// Nothing happens when the prompt was cancelled or the command refuses the text. Only
		/// InvalidApplianceNameException is caught; its message is shown under the validity-rules
		/// title.
		/// </summary>
		private async void OnRenameDeviceSubmitted(PromptResult result)
		{
			if (result.Ok && ViewModel.SetDeviceNameCommand.CanExecute(result.Text))
			{
				try
				{
					await ViewModel.SetDeviceNameCommand.ExecuteAsync(result.Text).ConfigureAwait(false);
				}
				catch (InvalidApplianceNameException ex)
				{
					// Async void with exception is a very bad idea...
					// We have to display the exception message here instead to let the user
					// see the invalid rules.
					UserDialogs.Instance.Alert(Strings.DeviceNameValidityrules, ex.Message);
				}
			}
		}

		/// <summary>
		/// Builds the option labels in collection order and preselects the last entry whose
		/// IsSelected is true, or entry 0 if none is. For example, with labels A, B, C and only B
		/// selected, index 1 is checked.
		/// </summary>
		private void OnChangeGateTypeRequested(object sender, MvxValueEventArgs<SelectableValueCollection> args)
		{
			var collection = args.Value;
			// Carries the incoming collection's Identifier and Sender into the reply collection
			// built in OnGateTypeChanged.
			var valueContainer = new SelectableValueContainer(collection.Identifier, collection.Sender);
			var selectedIndex = 0;

			var options = new string[collection.Count];
			for (var i = 0; i < collection.Count; i++)
			{
				options[i] = collection[i].Label;

				if (collection[i].IsSelected)
				{
					selectedIndex = i;
				}
			}

			// A dialog still open from an earlier request is closed first, so only one gate-type
			// dialog exists.
			if (_changeGateTypeDialog != null)
			{
				_changeGateTypeDialog.Dismiss();
				_changeGateTypeDialog = null;
			}

			var builder = new AlertDialog.Builder(Context, Resource.Style.Material_Dialog_4);
			// Maps the clicked position e.Which back to the matching entry of the same collection.
			void handler(object handlerSender, DialogClickEventArgs e) => OnGateTypeChanged((AlertDialog)handlerSender, collection[e.Which], valueContainer);

			builder.SetSingleChoiceItems(options, selectedIndex, handler);
			builder.SetTitle(collection.Title);

			// Show runs through the main-thread dispatcher, so the dialog field and dismiss
			// subscription are set only once that callback runs.
			MvvmCross.Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
			{
				var dialog = builder.Show();
				// The weak subscription to DismissEvent clears the fields however the dialog
				// closes.
				_changeGateTypeDialogDismissSubscription = dialog.WeakSubscribe(nameof(dialog.DismissEvent), new EventHandler(OnChangeGateTypeDialogDismissed));
				_changeGateTypeDialog = dialog;
			});
		}

		/// <summary>
		/// Picking an option closes the dialog at once, with no confirm step. The chosen value
		/// alone is wrapped in a new collection with the original container and dispatched.
		/// </summary>
		private void OnGateTypeChanged(AlertDialog handlerSender, SelectableValue value, SelectableValueContainer valueContainer)
		{
			handlerSender.Dismiss();

			var collection = new SelectableValueCollection(valueContainer, null)
			{
				value
			};

			ViewModel.SetGateTypeCommand.Dispatch(collection);
		}

		/// <summary>
		/// While still attached, the three interactions are set to null, which detaches their
		/// handlers. UnsubscribeInteractions runs in every case.
		/// </summary>
		public override void OnDestroy()
		{
			if (!IsDetached)
			{
				RenameDeviceInteraction = null;
				DirectWarningInteraction = null;
				ChangeGateTypeInteraction = null;
			}

			UnsubscribeInteractions();
			base.OnDestroy();
		}

		/// <summary>
		/// Only drops the references; the subscription object is not disposed here.
		/// </summary>
		private void OnChangeGateTypeDialogDismissed(object sender, EventArgs e)
		{
			_changeGateTypeDialog = null;
			_changeGateTypeDialogDismissSubscription = null;
		}

		/// <summary>
		/// The dialog is closed when the fragment pauses, and the field is cleared here too.
		/// </summary>
		public override void OnPause()
		{
			if (_changeGateTypeDialog != null)
			{
				_changeGateTypeDialog.Dismiss();
				_changeGateTypeDialog = null;
			}

			base.OnPause();
		}

		/// <summary>
		/// Disposal also unsubscribes. Repeating the unsubscription after OnDestroy does nothing
		/// further, because each step checks for null.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			UnsubscribeInteractions();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Releases the rename subscription and, through the property setter, detaches the
		/// gate-type handler.
		/// </summary>
		private void UnsubscribeInteractions()
		{
			_renameDeviceInteractionSubscription?.Dispose();
			_renameDeviceInteractionSubscription = null;
			ChangeGateTypeInteraction = null;
		}

		/// <summary>
		/// General value selections go to SetValueCommand, while gate-type picks use
		/// SetGateTypeCommand in OnGateTypeChanged.
		/// </summary>
		protected override void DispatchSetValueCommand(SelectableValueCollection collection)
		{
			ViewModel.SetValueCommand.Dispatch(collection);
		}
	}
}
