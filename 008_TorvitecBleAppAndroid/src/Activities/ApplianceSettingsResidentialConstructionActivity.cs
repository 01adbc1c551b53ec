/*
 * Android settings screen for a residential construction appliance, driven by an MvvmCross view
 * model. UpdateViewReferences looks up the layout's views, and CreateBindings depends on those
 * references to wire visibility, clicks, two-way switches and enabled state to the view model.
 * Renaming goes through an interaction: the view model raises RenameDeviceInteraction, the
 * activity shows a text prompt, and the entered name goes back through SetDeviceNameCommand. The
 * rename subscription is held in a field and released in both OnDestroy and Dispose. Values picked
 * in a selection dialog are passed to the view model's SetValueCommand.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using Com.Google.Android.Material.AppBar;
using Torvitec.App.Core;
using Torvitec.App.Core.Converters;
using Torvitec.App.Core.Helpers;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Converters;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Models.Settings;
using Torvitec.BleApp.Core.Models.Settings.Devices.ResidentialConstruction;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.ViewModels;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Adapters;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Torvitec.BleApp.Core.Localization;
using Torvitec.BleApp.Core.Models;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;

namespace Torvitec.BleApp.Android.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.SensorPortrait, Theme = "@style/AppTheme")]
    [Register("eu.obratix.customers.torvitec.bleapp.ApplianceSettingsResidentialConstructionActivity")]
    [MvxActivityPresentation]
    public class ApplianceSettingsResidentialConstructionActivity : SelectableValueBindingActivity<ApplianceSettingsResidentialConstructionViewModel>
    {
        /// <summary>
        /// Binding target for the view model's rename interaction. Each assignment disposes the
        /// previous subscription before subscribing to the new value, so rebinding never leaves two
        /// handlers that would open two prompts. Assigning null only drops the old subscription.
        /// </summary>
        public IMvxInteraction<string> RenameDeviceInteraction
        {
            // The getter always returns null. The binding in CreateBindings is OneWay, so that
            // binding only calls the setter.
            get => null;
            set
            {
                _renameDeviceInteractionSubscription?.Dispose();

                if (value != null)
                {
                    // The token is kept in a field so that OnDestroy, Dispose or the next
                    // assignment can end the subscription.
                    _renameDeviceInteractionSubscription =
                        value.WeakSubscribe<string>(OnRenameDeviceRequested);
                }
            }
        }

        /// <summary>
        /// Layout resource id handed to the base activity for this screen.
        /// </summary>
        protected override int ContentLayout => Resource.Layout.settings_device_residential_construction;

        protected global::Android.Views.ViewGroup ContentView { get; set; }

        protected global::Android.Widget.RelativeLayout DeviceNameCell { get; set; }

        protected global::Android.Widget.TextView DeviceNameValue { get; set; }
        
        protected global::Android.Widget.RelativeLayout SetTimeCell { get; set; }

        protected global::Android.Widget.ProgressBar UpdatingTimeIndicator { get; set; }

        protected global::Android.Widget.ImageView UpdatingTimeIcon { get; set; }

        protected global::Android.Widget.TextView TimeDetail { get; set; }

        protected global::Android.Widget.TextView GeneralGroupTitle { get; set; }
        protected global::Android.Widget.TextView ActionsGroupTitle { get; set; }

        protected global::Android.Widget.RelativeLayout AntennaCell { get; set; }

        protected global::Android.Widget.TextView AntennaFormattedValueLabel { get; set; }

        protected global::Android.Widget.RelativeLayout DiagnosticsCell { get; set; }

        protected global::Android.Widget.TextView DiagnosticsTextButton { get; set; }
        
        protected global::Android.Widget.Switch NotificationsSwitch { get; set; }

        protected global::Android.Widget.RelativeLayout NotificationCell { get; set; }

        protected global::Android.Widget.TextView NotificationGroupTitle { get; set; }

        protected global::Android.Widget.Switch VibrationSwitch { get; set; }

        protected global::Android.Widget.RelativeLayout VibrationCell { get; set; }

        protected global::Android.Widget.RelativeLayout VibrationExternalCell { get; set; }
        
        protected MvxRecyclerView ChannelsRecyclerView { get; set; }

        protected global::AndroidX.ConstraintLayout.Widget.ConstraintLayout BetaInfoBox { get; set; }
        protected global::Android.Widget.TextView BetaInfoText { get; set; }
        
        private IDisposable _renameDeviceInteractionSubscription;

        public ApplianceSettingsResidentialConstructionActivity() { }

        public ApplianceSettingsResidentialConstructionActivity(IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership) { }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            ContentView = SafeFindViewById<global::Android.Views.ViewGroup>(Resource.Id.content_view);

            DeviceNameCell = SafeFindViewById<RelativeLayout>(Resource.Id.device_name_cell);
            
            DeviceNameValue = SafeFindViewById<TextView>(Resource.Id.device_name_value);

            GeneralGroupTitle = SafeFindViewById<TextView>(Resource.Id.general_group_title);
            ActionsGroupTitle = SafeFindViewById<TextView>(Resource.Id.actions_group_title);

            AntennaCell = SafeFindViewById<RelativeLayout>(Resource.Id.antenna_cell);
            AntennaFormattedValueLabel = SafeFindViewById<TextView>(Resource.Id.antenna_formatted_value_label);
                        
            DiagnosticsCell = SafeFindViewById<RelativeLayout>(Resource.Id.diagnostics_cell);
            DiagnosticsTextButton = SafeFindViewById<TextView>(Resource.Id.diagnostics_text_button);
            
            UpdatingTimeIndicator = SafeFindViewById<ProgressBar>(Resource.Id.updating_time_indicator);
            SetTimeCell = SafeFindViewById<RelativeLayout>(Resource.Id.set_time_cell);
            UpdatingTimeIcon = SafeFindViewById<ImageView>(Resource.Id.updating_time_icon);
            TimeDetail = SafeFindViewById<TextView>(Resource.Id.time_detail);

            NotificationGroupTitle = SafeFindViewById<TextView>(Resource.Id.notifications_group_title);
            NotificationsSwitch = SafeFindViewById<Switch>(Resource.Id.notification_switch);
            NotificationCell = SafeFindViewById<RelativeLayout>(Resource.Id.notification_cell);

            VibrationSwitch = SafeFindViewById<Switch>(Resource.Id.vibration_switch);
            VibrationCell = SafeFindViewById<RelativeLayout>(Resource.Id.vibration_cell);
            VibrationExternalCell = SafeFindViewById<RelativeLayout>(Resource.Id.vibration_external_cell);
            
            // The channel list uses the platform's android.R.id.list id rather than an id defined
            // by the app.
            ChannelsRecyclerView = SafeFindViewById<MvxRecyclerView>(global::Android.Resource.Id.List);
            
            BetaInfoBox = SafeFindViewById<ConstraintLayout>(Resource.Id.beta_info_box);
            // The lookup is scoped to the info box, so a text_view id used elsewhere in the layout
            // cannot match. BetaInfoBox is dereferenced directly, so the layout must contain it.
            BetaInfoText = BetaInfoBox.FindViewById<TextView>(Resource.Id.text_view);
            // The beta notice text is assigned once here and is not bound.
            BetaInfoText.Text = Strings.DevicesettingHetsbtSettingNotificationBeta;
        }

        protected override void CreateBindings()
        {
            // Kept for building the antenna value translator further down.
            var labelBuilder = ViewModel.Label;

            var set = this.CreateBindingSet<ApplianceSettingsResidentialConstructionActivity, ApplianceSettingsResidentialConstructionViewModel>(ViewModel);
            set.Bind(SupportActionBar).For(bar => bar.Title).To(vm => vm.Title);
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
            // The Not combiner inverts IsUpdatingTimeState, so the icon and the progress indicator
            // swap places: exactly one of them is visible at a time.
            set.Bind(UpdatingTimeIcon).For(v => v.BindVisible()).ByCombining(ValueCombiners.Not, 
                vm => vm.IsUpdatingTimeState);
            set.Bind(TimeDetail).To(vm => vm.DeviceDate)
                .WithConversion(new DateTimeToShortStringConverter());
            // The same container instance is the command parameter on every tap. It pairs a number
            // with the tapped cell.
            set.Bind(AntennaCell).For(v => v.BindClick()).To(vm => vm.TriggerChangeValueCommand)
                .CommandParameter(new SelectableValueContainer(101, AntennaCell));
            // SelectedAntenna is shown through the translator that the view model's label builder
            // provides for the Antenna type.
            set.Bind(AntennaFormattedValueLabel).To(vm => vm.Settings.SelectedAntenna)
                .WithConversion(labelBuilder.ValueTranslatorFor(typeof(Antenna)));
            set.Bind(DiagnosticsTextButton).For(v => v.BindClick()).To(vm => vm.TriggerShowBasicDeviceDiagnosticsDataCommand);
            set.Bind(NotificationGroupTitle).For(v => v.BindVisible()).To(vm => vm.CanChangeNotificationSettings);
            set.Bind(BetaInfoBox).For(v => v.BindVisible()).To(vm => vm.ShowNotificationInfoBox);

            //Notifications
            set.Bind(NotificationsSwitch).TwoWay().To(vm => vm.IsSendPushNotifications);
            // Tapping the whole cell runs a toggle command, while the switch itself updates
            // IsSendPushNotifications through its two-way binding.
            set.Bind(NotificationCell).For(v => v.BindClick()).To(vm => vm.ToggleNotifications);
            set.Bind(NotificationCell).For(v => v.BindVisible()).To(vm => vm.CanChangeNotificationSettings);
            set.Bind(VibrationSwitch).TwoWay().To(vm => vm.IsVibrateOnNotification);
            set.Bind(VibrationCell).For(v => v.BindClick()).To(vm => vm.ToggleVibrationOnNotification);
            // All three flags must be true for the in-app vibration cell to show. For example,
            // with notifications on, settings changeable and in-app vibration supported, it is
            // visible. If notifications are switched off, it hides regardless of the other two.
            set.Bind(VibrationCell).For(v => v.BindVisible()).ByCombining(ValueCombiners.And, 
                vm => vm.IsSendPushNotifications, 
                vm => vm.CanChangeNotificationSettings, 
                vm => vm.CanChangeVibrationSettingsInApp);
            set.Bind(VibrationExternalCell).For(v => v.BindClick()).To(vm => vm.OpenExternalNotificationSettings);
            // Same rule as the cell above, but the third flag is
            // CanOnlyChangeVibrationSettingsExternally. This cell opens the system notification
            // settings instead of toggling in the app.
            set.Bind(VibrationExternalCell).For(v => v.BindVisible()).ByCombining(ValueCombiners.And, 
                vm => vm.IsSendPushNotifications, 
                vm => vm.CanChangeNotificationSettings, 
                vm => vm.CanOnlyChangeVibrationSettingsExternally);

            //Enable
            set.Bind(SetTimeCell).For(v => v.Alpha).To(vm => vm.CanChangeDeviceSettings)
                .WithConversion(new BooleanToFloatValueConverter(1.0f, 0.3f));
            // When CanChangeDeviceSettings is false, the converter above dims the cell to 0.3
            // alpha. This line also stops taps, because a dimmed cell alone would still react.
            set.Bind(SetTimeCell).For(v => v.Clickable).To(vm => vm.CanChangeDeviceSettings);
            set.Bind(AntennaCell).For(v => v.Alpha).To(vm => vm.CanChangeDeviceSettings)
                .WithConversion(new BooleanToFloatValueConverter(1.0f, 0.3f));
            // Same dim-and-block pair for the antenna cell.
            set.Bind(AntennaCell).For(v => v.Clickable).To(vm => vm.CanChangeDeviceSettings);

            //Visible
            set.Bind(SetTimeCell).For(v => v.BindVisible()).To(vm => vm.HasRootAccess);
            // Visibility is bound separately from the enable state. Without root access these
            // cells are hidden entirely, while with access they may still be dimmed by
            // CanChangeDeviceSettings.
            set.Bind(AntennaCell).For(v => v.BindVisible()).To(vm => vm.HasRootAccess);
            set.Bind(DiagnosticsCell).For(v => v.BindVisible()).To(vm => vm.HasRootAccess);

            //Channels
            ChannelsRecyclerView.Adapter = new RecyclerAdapter(BindingContext);
            set.Bind(ChannelsRecyclerView).For(a => a.ItemsSource).To(vm => vm.ChannelItems);
            
            //Other
            set.Bind(this).For(t => t.DirectWarningInteraction).To(vm => vm.DirectWarningInteraction).OneWay();
            // The interaction bindings run OneWay into this activity's properties. The selection
            // and warning handlers live in the base class.
            set.Bind(this).For(t => t.SelectValueInteraction).To(vm => vm.SelectValueInteraction).OneWay();
            set.Bind(this).For(t => t.RenameDeviceInteraction).To(vm => vm.RenameDeviceInteraction).OneWay();
            // None of the bindings declared above take effect until Apply is called.
            set.Apply();
        }

        /// <summary>
        /// Opens a cancellable name-input prompt prefilled with the value carried by the
        /// interaction. The prompt's result is handed to OnRenameDeviceSubmitted.
        /// </summary>
        private void OnRenameDeviceRequested(object sender, MvvmCross.Base.MvxValueEventArgs<string> args)
        {
            UserDialogs.Instance.Prompt(new PromptConfig
            {
                Title = Strings.DeviceEditnameTitle,
                Message = Strings.DeviceEditnameDescription,
                Text = args.Value,
                InputType = InputType.Name,
                IsCancellable = true,
                OnAction = OnRenameDeviceSubmitted
            });
        }
        
        /// <summary>
        /// Declared async void because it is the prompt's OnAction callback. Only
        /// InvalidApplianceNameException is caught here.
        /// </summary>
        private async void OnRenameDeviceSubmitted(PromptResult result)
        {
            // Returns without doing anything when the user cancelled, or when the command refuses
            // the entered text.
            if (!(result.Ok && ViewModel.SetDeviceNameCommand.CanExecute(result.Text)))
            {
                return;
            }

            try
            {
                // ConfigureAwait(false) lets the rest of this method resume without returning to
                // the captured synchronization context.
                await ViewModel.SetDeviceNameCommand.ExecuteAsync(result.Text).ConfigureAwait(false);
            }
            catch (InvalidApplianceNameException ex)
            {
                // The validity-rules string is used as the alert title, and the exception's
                // message is used as the body.
                UserDialogs.Instance.Alert(Strings.DeviceNameValidityrules, ex.Message, null);
            }
        }

        protected override void OnDestroy()
        {
            // When the activity is destroyed without finishing, the interaction properties are
            // cleared first. Through the setter above, this disposes the rename subscription, so
            // the old instance stops receiving interaction requests.
            if (!IsFinishing)
            {
                RenameDeviceInteraction = null;
                DirectWarningInteraction = null;
            }

            // Runs on every destroy, including after the clearing above. Because the field is
            // reset to null, a repeated call does nothing.
            UnsubscribeInteractions();

            base.OnDestroy();
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose can run separately from OnDestroy, so the subscription is released here too.
            UnsubscribeInteractions();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes the rename subscription and resets the field to null, so calling it more than
        /// once is harmless.
        /// </summary>
        private void UnsubscribeInteractions()
        {
            _renameDeviceInteractionSubscription?.Dispose();
            _renameDeviceInteractionSubscription = null;
        }

        /// <summary>
        /// Routes the collection picked in a selection dialog to the view model's SetValueCommand
        /// through the shared command dispatcher.
        /// </summary>
        protected override void DispatchSetValueCommand(SelectableValueCollection collection)
        {
            Torvitec.Core.Input.Commands.Dispatch(ViewModel.SetValueCommand, collection);
        }
    }
}
