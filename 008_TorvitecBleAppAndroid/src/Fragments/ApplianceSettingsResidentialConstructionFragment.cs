/*
 * An Android settings screen for a residential construction appliance: it binds its views to the
 * view model and shows dialogs for renaming the device and picking a gate type.
 * UpdateViewReferences fills the view properties, and CreateBindings then binds those properties,
 * so the lookups have to happen first. The view model's interactions arrive through one-way
 * bindings into properties whose setters attach handlers. The rename handler opens a prompt and
 * runs SetDeviceNameCommand, and the gate-type handler opens a single-choice dialog and dispatches
 * SetGateTypeCommand. The open gate-type dialog is tracked in one field that is cleared on
 * dismissal, closed on pause or replacement, and the subscriptions are released in OnDestroy and
 * Dispose.
 */
using System;
using System.Linq.Expressions;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.AppBar;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Android.Views;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Torvitec.BleApp.Android.Converters;
using Torvitec.BleApp.Android.Presenters.Attributes;
using Torvitec.BleApp.Android.Views;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Converters;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Settings.Devices.ResidentialConstruction;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.ViewModels.TabOverview;
using Torvitec.Core.Input;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;

namespace Torvitec.BleApp.Android.Fragments
{
    [TranslatedTabLayoutPresentation("taboverview_settings_title", Resource.Drawable.ic_tabbar_settings, Resource.String.TabOverviewSelectedIndexSettingsTitle, Resource.String.TabOverviewSelectedIndexSettingsDescription, typeof(TabOverviewViewModel), false, null, false)]
    [Register("eu.torvitec.ast.telnotra.ApplianceSettingsResidentialConstructionFragment")]
    public class ApplianceSettingsResidentialConstructionFragment : SelectableValueBindingFragment<ApplianceSettingsResidentialConstructionViewModel>
    {
        /// <summary>
        /// Token for the weak subscription to the rename interaction; disposing it stops
        /// OnRenameDeviceRequested from being called.
        /// </summary>
        private IDisposable _renameDeviceInteractionSubscription;
        #region Interaction properties

        /// <summary>
        /// Backing field for ChangeGateTypeInteraction; its setter moves the Requested handler so
        /// that only the current interaction has it attached.
        /// </summary>
        private MvvmCross.ViewModels.IMvxInteraction<SelectableValueCollection> _changeGateTypeInteraction;
        /// <summary>
        /// The gate-type dialog currently on screen, or null; it is used to close a stale dialog
        /// before a new one opens and when the fragment pauses.
        /// </summary>
        private AlertDialog _changeGateTypeDialog;
        /// <summary>
        /// Holds the token of the weak DismissEvent subscription so that subscription stays
        /// referenced while the dialog is open.
        /// </summary>
        private IDisposable _changeGateTypeDialogDismissSubscription;
        
        /// <summary>
        /// Binding target for the view model's gate-type interaction; detaching from the old value
        /// before attaching to the new one keeps a rebind from firing the dialog twice.
        /// </summary>
        public MvvmCross.ViewModels.IMvxInteraction<SelectableValueCollection> ChangeGateTypeInteraction
        {
            get => _changeGateTypeInteraction;
            set
            {
                if (_changeGateTypeInteraction != null)
                    _changeGateTypeInteraction.Requested -= OnChangeGateTypeRequested;
                _changeGateTypeInteraction = value;
                if (_changeGateTypeInteraction != null)
                    _changeGateTypeInteraction.Requested += OnChangeGateTypeRequested;
            }
        }
        /// <summary>
        /// Write-only binding target: the getter always returns null, and the setter disposes any
        /// previous subscription before weakly subscribing to a non-null value, so setting null
        /// only detaches.
        /// </summary>
        public MvvmCross.ViewModels.IMvxInteraction<string> RenameDeviceInteraction
        {
            get => null;
            set
            {
                _renameDeviceInteractionSubscription?.Dispose();
                if (value != null)
                    _renameDeviceInteractionSubscription = value.WeakSubscribe(OnRenameDeviceRequested);
            }
        }
        #endregion
        protected ViewGroup ContentView { get; set; }
        protected RelativeLayout DeviceNameCell { get; set; }
        protected TextView DeviceNameValue {get; set;}
        protected RelativeLayout SetTimeCell { get; set; }
        protected ProgressBar UpdatingTimeIndicator { get; set; }
        protected ImageView UpdatingTimeIcon { get; set; }
        protected TextView TimeDetail { get; set; }
        protected TextView GeneralGroupTitle { get; set; }
        protected TextView ActionsGroupTitle { get; set; }
        protected RelativeLayout AntennaCell { get; set; }
        protected TextView AntennaFormattedValueLabel { get; set; }
        protected Switch NotificationsSwitch { get; set; }
        protected RelativeLayout NotificationCell { get; set; }
        protected TextView NotificationGroupTitle { get; set; }
        protected Switch VibrationSwitch { get; set; }
        protected RelativeLayout VibrationCell { get; set; }
        protected RelativeLayout VibrationExternalCell { get; set; }
        protected MvxRecyclerView ChannelsRecyclerView { get; set; }
        protected ConstraintLayout BetaInfoBox { get; set; }
        protected TextView BetaInfoText {get; set;}

        protected override int ContentLayout => Resource.Layout.fragment_appliancesettingsresidentialconstruction;
        protected ViewGroup GateTypeCell { get; set; }
        protected TextView GateTypeTitle { get; set; }
        protected ImageView GateTypeIcon { get; set; }
        protected TextView GateTypeValue { get; set; }
        public ApplianceSettingsResidentialConstructionFragment() { }
        /// <summary>
        /// Constructor the Xamarin runtime uses to wrap an existing Java instance of this fragment.
        /// </summary>
        public ApplianceSettingsResidentialConstructionFragment(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership) { }
        /// <summary>
        /// Looks up the views in the inflated layout after the base lookups; the channel list uses
        /// the framework list id rather than an app-specific one.
        /// </summary>
        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            ContentView = FindViewById<ViewGroup>(Resource.Id.appliancesettingsresidentialconstruction_contentview);
			DeviceNameCell = FindViewById<RelativeLayout>(Resource.Id.appliancesettingsresidentialconstruction_cell_devicename);
            DeviceNameValue = FindViewById<TextView>(Resource.Id.appliancesettingsresidentialconstruction_value_devicename);

            GeneralGroupTitle = FindViewById<TextView>(Resource.Id.appliancesettingsresidentialconstruction_group_general);
            ActionsGroupTitle = FindViewById<TextView>(Resource.Id.appliancesettingsresidentialconstruction_group_actions);

            AntennaCell = FindViewById<RelativeLayout>(Resource.Id.appliancesettingsresidentialconstruction_cell_antenna);
            AntennaFormattedValueLabel = FindViewById<TextView>(Resource.Id.appliancesettingsresidentialconstruction_value_antenna);

            UpdatingTimeIndicator = FindViewById<ProgressBar>(Resource.Id.appliancesettingsresidentialconstruction_updatingtime_indicator);

            SetTimeCell = FindViewById<RelativeLayout>(Resource.Id.appliancesettingsresidentialconstruction_cell_settime);
            UpdatingTimeIcon = FindViewById<ImageView>(Resource.Id.appliancesettingsresidentialconstruction_updatingtime_icon);
            TimeDetail = FindViewById<TextView>(Resource.Id.appliancesettingsresidentialconstruction_value_settime);
            ChannelsRecyclerView = FindViewById<MvxRecyclerView>(global::Android.Resource.Id.List);
            GateTypeCell = FindViewById<ViewGroup>(Resource.Id.appliancesettingsresidentialconstruction_cell_gatetype);
            GateTypeTitle = FindViewById<TextView>(Resource.Id.appliancesettingsresidentialconstruction_gatetype_title);
            GateTypeIcon = FindViewById<ImageView>(Resource.Id.appliancesettingsresidentialconstruction_gatetype_sectionicon);
            GateTypeValue = FindViewById<TextView>(Resource.Id.appliancesettingsresidentialconstruction_value_gatetype);
        }

        protected override void CreateBindings()
		{
			base.CreateBindings();
            
			// Translator whose value converters turn Antenna and GateType values into display
			// labels for the bindings below.
			var translator = ViewModel.Label;
			var set = this.CreateBindingSet<ApplianceSettingsResidentialConstructionFragment, ApplianceSettingsResidentialConstructionViewModel>(ViewModel);
			set.Bind(Toolbar).For(t => t.Title).To(vm => vm.Title);
            set.Bind(BusyIndicator).For(v => v.BindVisible()).To(vm => vm.Busy);
            set.Bind(BusyMask).For(v => v.BindVisible()).To(vm=>vm.Busy);
            set.Bind(BusyLabel).To(vm => vm.BusyLabel);

			set.Bind(ErrorLabel).To(vm => vm.ErrorMessage);
			set.Bind(ErrorBox).For(v => v.BindVisible()).To(vm => vm.HasErrorMessage);
			set.Bind(ErrorShadow).For(v => v.BindVisible()).To(vm => vm.HasErrorMessage);

			set.Bind(DeviceNameCell).For(v => v.BindClick()).To(vm => vm.TriggerRenameDeviceCommand);
            set.Bind(DeviceNameValue).To(vm => vm.DeviceName);
            set.Bind(SetTimeCell).For(v => v.BindClick()).To(vm => vm.SetTimeCommand);

            // The set-time and antenna cells are only visible with root access; their opacity and
            // clickability are bound separately below.
            set.Bind(SetTimeCell).For(v => v.BindVisible()).To(vm => vm.HasRootAccess);
            set.Bind(AntennaCell).For(v => v.BindVisible()).To(vm => vm.HasRootAccess);

            // Maps true to full opacity and false to 0.3. Because Clickable is bound to the same
            // CanChangeDeviceSettings flag, a dimmed cell also ignores taps.
            var alphaConverter = new BooleanToFloatValueConverter(1, 0.3f);
            set.Bind(SetTimeCell).For(v => v.Alpha).To(vm => vm.CanChangeDeviceSettings).WithConversion(alphaConverter);
			set.Bind(SetTimeCell).For(v => v.Clickable).To(vm => vm.CanChangeDeviceSettings);
            // The command gets a container with identifier 101 and the antenna cell as sender; the
            // resulting selection returns through DispatchSetValueCommand.
            set.Bind(AntennaCell).For(v => v.BindClick()).To(vm => vm.TriggerChangeValueCommand).CommandParameter(new SelectableValueContainer(101, AntennaCell));
            set.Bind(UpdatingTimeIndicator).For(v => v.BindVisible()).To(vm => vm.IsUpdatingTimeState);
            // The icon's visibility is the negation of IsUpdatingTimeState, so the spinner and the
            // icon swap places while the time is being updated.
            set.Bind(UpdatingTimeIcon).For(v => v.BindVisible()).ByCombining(Torvitec.App.Core.Binding.ValueCombiners.Not, vm => vm.IsUpdatingTimeState);
            set.Bind(TimeDetail).To(vm => vm.DeviceDate).WithConversion(new DateTimeToShortStringConverter());
            set.Bind(AntennaFormattedValueLabel).To(vm => vm.Settings.SelectedAntenna).WithConversion(translator.ValueTranslatorFor(typeof(Antenna)));
            set.Bind(AntennaCell).For(v => v.Alpha).To(vm => vm.CanChangeDeviceSettings).WithConversion(alphaConverter);
            set.Bind(AntennaCell).For(v => v.Clickable).To(vm => vm.CanChangeDeviceSettings);            

            // The adapter shares this fragment's BindingContext, and the ItemsSource binding on
            // the next line feeds ChannelItems through it.
            ChannelsRecyclerView.Adapter = new RecyclerAdapter(BindingContext);
            set.Bind(ChannelsRecyclerView).For(a=>a.ItemsSource).To(vm=>vm.ChannelItems);

            set.Bind(GateTypeCell).For(a => a.BindVisible()).To(vm => vm.CanEditGateType);
            // The cell itself is the command parameter; it comes back as collection.Sender when
            // the view model raises ChangeGateTypInteraction.
            set.Bind(GateTypeCell).For(v => v.BindClick()).To(vm => vm.TriggerChangeGateTypValueCommand).CommandParameter(GateTypeCell);
            set.Bind(GateTypeValue).To(vm => vm.GateType).WithConversion(translator.ValueTranslatorFor(typeof(GateType)));
            set.Bind(GateTypeIcon).For(i=>i.BindDrawableName()).To(vm=>vm.GateType).WithConversion(new AndroidGateTypeToIconConverter());

			// These one-way bindings push the view model's interaction objects into this
			// fragment's properties, and the property setters then subscribe the handlers.
			set.Bind(this).For(t=>t.DirectWarningInteraction).To(vm=>vm.DirectWarningInteraction).OneWay();
			set.Bind(this).For(t=>t.SelectValueInteraction).To(vm=>vm.SelectValueInteraction).OneWay();
			set.Bind(this).For(t=>t.RenameDeviceInteraction).To(vm=>vm.RenameDeviceInteraction).OneWay();
			set.Bind(this).For(t=>t.ChangeGateTypeInteraction).To(vm=>vm.ChangeGateTypInteraction).OneWay();

			// No binding above takes effect until Apply runs.
			set.Apply();
    	}
        /// <summary>
        /// Opens a cancellable name prompt prefilled with the current name carried in args.Value;
        /// the answer goes to OnRenameDeviceSubmitted.
        /// </summary>
        private void OnRenameDeviceRequested(object sender, MvvmCross.Base.MvxValueEventArgs<string> args)
        {
            Acr.UserDialogs.UserDialogs.Instance.Prompt(new Acr.UserDialogs.PromptConfig
            {
                Title = Torvitec.BleApp.Core.Strings.DeviceEditnameTitle,
                Message = Torvitec.BleApp.Core.Strings.DeviceEditnameDescription,
                Text = args.Value,
                InputType = Acr.UserDialogs.InputType.Name,
                IsCancellable = true,
                OnAction = OnRenameDeviceSubmitted,
                AndroidStyleId = Resource.Style.ThemeOverlay_MaterialComponents_MaterialAlertDialog
            });
        }

        /// <summary>
        /// This is an async void dialog callback. It returns early on cancel or when the command
        /// refuses the text, and it catches only InvalidApplianceNameException. The catch shows the
        /// naming rules as the alert's message and the exception message as its title. Because of
        /// ConfigureAwait(false), code after the await may continue off the main thread.
        /// </summary>
        private async void OnRenameDeviceSubmitted(Acr.UserDialogs.PromptResult result)
        {
            if (!result.Ok || !ViewModel.SetDeviceNameCommand.CanExecute(result.Text))
                return;
            try
            {
                await ViewModel.SetDeviceNameCommand.ExecuteAsync(result.Text).ConfigureAwait(false);
            }
            catch (Core.Exceptions.InvalidApplianceNameException e)
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert(Torvitec.BleApp.Core.Strings.DeviceNameValidityrules, e.Message);
            }
        }

        /// <summary>
        /// Collects the item labels and picks the preselected index. When several items are
        /// selected the last one wins, and when none is selected the index stays 0. Example: items
        /// A, B, C with B selected give values {A, B, C} and index 1.
        /// </summary>
        private void OnChangeGateTypeRequested(object sender, MvvmCross.Base.MvxValueEventArgs<SelectableValueCollection> args){
            var collection = args.Value;
            var valueContainer = new SelectableValueContainer(collection.Identifier, collection.Sender);
            var index = 0;
            var values = new string[collection.Count];
            for (var i = 0; i < collection.Count; i++)
            {
                values[i] = collection[i].Label;
                if (collection[i].IsSelected)
                    index = i;
            }
            // A dialog left from an earlier request is closed first, so at most one gate-type
            // dialog is tracked.
            if (_changeGateTypeDialog != null)
            {
                _changeGateTypeDialog.Dismiss();
                _changeGateTypeDialog = null;
            }
            var builder = new AlertDialog.Builder(Context,Resource.Style.ThemeOverlay_MaterialComponents_MaterialAlertDialog);
            // e.Which is the tapped row's position, which maps straight back to the same index in
            // the collection the labels came from.
            EventHandler<DialogClickEventArgs> action = (handlerSender, e) => OnGateTypeChanged((AlertDialog)handlerSender, collection[e.Which], valueContainer);
            builder.SetSingleChoiceItems(values, index, action);
            builder.SetTitle(collection.Title);
            // The dialog is built here but shown on the main thread; the field is assigned only
            // after Show, inside the dispatched action.
            MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>()
                 .ExecuteOnMainThreadAsync(() => {
                    var dialog = builder.Show();
                    _changeGateTypeDialogDismissSubscription = dialog.WeakSubscribe("DismissEvent", OnChangeGateTypeDialogDismissed);
                    _changeGateTypeDialog = dialog;
                 });
        }

        /// <summary>
        /// Closes the dialog on the first tap, then wraps the chosen value in a one-item collection
        /// that reuses the original identifier and sender before dispatching it to the view model.
        /// </summary>
        private void OnGateTypeChanged(AlertDialog handlerSender, Torvitec.BleApp.Core.Models.Settings.ValueSelection.SelectableValue value, SelectableValueContainer valueContainer)
        {
            handlerSender.Dismiss();
            var selectableValue = new Torvitec.BleApp.Core.Models.Settings.ValueSelection.SelectableValueCollection(valueContainer, null) {value};
            ViewModel.SetGateTypeCommand.Dispatch(selectableValue);
        }

        

        /// <summary>
        /// Unless the fragment is detached, nulling the interaction properties runs their setters,
        /// which remove the handlers; UnsubscribeInteractions then releases the remaining tokens.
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
        /// Runs on every dismissal (selection, back press, pause or replacement) and clears both
        /// references so the dialog is not closed twice.
        /// </summary>
        private void OnChangeGateTypeDialogDismissed(object sender, EventArgs e)
        {
            _changeGateTypeDialog = null;
            _changeGateTypeDialogDismissSubscription = null;
        }
        /// <summary>
        /// Closes an open gate-type dialog before pausing so it is not left on screen for a paused
        /// fragment.
        /// </summary>
        public override void OnPause(){
            if (_changeGateTypeDialog != null)
            {
                _changeGateTypeDialog.Dismiss();
                _changeGateTypeDialog = null;
            }
            base.OnPause();        
        }
        /// <summary>
        /// UnsubscribeInteractions null-checks and then clears its fields, so running it here after
        /// OnDestroy has no further effect.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            UnsubscribeInteractions();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Disposes the rename subscription, and the gate-type interaction if it implements
        /// IDisposable, then nulls both fields so a repeated call does nothing.
        /// </summary>
        private void UnsubscribeInteractions()
        {
            _renameDeviceInteractionSubscription?.Dispose();
            _renameDeviceInteractionSubscription = null;
            _changeGateTypeInteraction?.DisposeIfDisposable();
            _changeGateTypeInteraction = null;
        }

        /// <summary>
        /// Selections coming from the base class's value selection, such as the antenna cell, go to
        /// SetValueCommand; gate-type choices use SetGateTypeCommand instead.
        /// </summary>
        protected override void DispatchSetValueCommand(Core.Models.Settings.ValueSelection.SelectableValueCollection collection)
        {
            ViewModel.SetValueCommand.Dispatch(collection);
        }
    }

}
