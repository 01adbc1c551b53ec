/*
 * Shows and edits the settings of one appliance type through MvvmCross bindings.
 * UpdateViewReferences looks up the layout's views, and CreateBindings wires each cell to a
 * view-model property or command, including visibility, enabled state and one-way interaction
 * properties. A rename runs as a round trip: the view model raises RenameDeviceInteraction with
 * the current name, the activity shows a prompt, and the entered text goes back through
 * SetDeviceNameCommand. A rejected name comes back as InvalidApplianceNameException and is shown
 * in an alert. Value selections such as the antenna choice are handled by the base class and
 * return through DispatchSetValueCommand.
 */
using System;
using Acr.UserDialogs;
using AndroidX.AppCompat.App;
using AndroidX.ConstraintLayout.Widget;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Converters;
using Torvitec.App.Core;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Torvitec.App.Core.Coordinators;
using Torvitec.BleApp.Android.Adapters;
using Torvitec.BleApp.Android.Converters;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Converters;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Localization;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Settings;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.BleApp.Core.Models.Settings.Devices.HETSBT;
using Torvitec.Core.Input;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.ViewModels;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Color = Android.Graphics.Color;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// The Register attribute gives the Java-side class name that Android uses to find this
    /// activity.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.SensorPortrait, Theme = "@style/AppTheme")]
    [Register("eu.obratix.customers.torvitec.bleapp.ApplianceSettingsHetsbtActivity")]
    public class ApplianceSettingsHetsbtActivity : SelectableValueBindingActivity<ApplianceSettingsHetsbtViewModel>
    {
        #region Member

        /// <summary>
        /// Holds the weak subscription to the view model's rename interaction. The
        /// RenameDeviceInteraction setter replaces it, and UnsubscribeInteractions releases it.
        /// </summary>
        private IDisposable _renameDeviceInteractionSubscription;

        #endregion

        #region Properties

        /// <summary>
        /// Write-only binding target: the getter always returns null, and only the setter does
        /// work, when the OneWay binding in CreateBindings assigns the view model's interaction.
        /// </summary>
        public IMvxInteraction<string> RenameDeviceInteraction
        {
            get { return null; }
            set
            {
                // The previous subscription is disposed first, so rebinding never leaves two
                // handlers attached, which would open the rename prompt twice per request.
                _renameDeviceInteractionSubscription?.Dispose();

                // Assigning null, as OnDestroy does, only drops the existing subscription.
                if (value != null)
                {
                    // WeakSubscribe holds the handler weakly, so the interaction object does not
                    // keep this activity alive.
                    _renameDeviceInteractionSubscription = value
                        .WeakSubscribe(OnRenameDeviceRequested);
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

        protected ImageView ActionOneIcon { get; set; }

        protected ImageView ActionTwoIcon { get; set; }

        protected TextView GeneralGroupTitle { get; set; }

        protected TextView ActionsGroupTitle { get; set; }

        protected RelativeLayout AntennaCell { get; set; }

        protected TextView AntennaFormattedValueLabel { get; set; }

        protected RelativeLayout ActionOneCell { get; set; }

        protected RelativeLayout ActionTwoCell { get; set; }

        protected TextView ActionOneValue { get; set; }

        protected TextView ActionTwoValue { get; set; }

        protected TextView NotificationGroupTitle { get; set; }

        protected Switch NotificationsSwitch { get; set; }

        protected RelativeLayout NotificationCell { get; set; }

        protected Switch VibrationSwitch { get; set; }

        protected RelativeLayout VibrationCell { get; set; }

        protected RelativeLayout VibrationExternalCell { get; set; }

        protected ConstraintLayout BetaInfoBox { get; set; }

        protected TextView BetaInfoText { get; set; }

        /// <summary>
        /// The base class inflates this layout, and every id looked up in UpdateViewReferences must
        /// exist in it.
        /// </summary>
        protected override int ContentLayout => Resource.Layout.view_appliancesetting_hetsbt;

        #endregion

        #region Constructors

        public ApplianceSettingsHetsbtActivity()
        {
        }

        /// <summary>
        /// Xamarin.Android uses this constructor when it wraps an existing Java instance.
        /// </summary>
        public ApplianceSettingsHetsbtActivity(IntPtr ptr, JniHandleOwnership ownership)
            : base(ptr, ownership)
        {
        }

        #endregion

        #region Methods

        protected override void UpdateViewReferences()
        {
            // The base call comes first so the views the base owns are also resolved;
            // CreateBindings binds them (BusyIndicator, ErrorBox and others).
            base.UpdateViewReferences();

            ContentView = SafeFindViewById<ViewGroup>(Resource.Id.view_appliancesetting_hetsbt_content);

            DeviceNameCell = SafeFindViewById<RelativeLayout>(Resource.Id.view_appliancesetting_hetsbt_device_name_cell);
            DeviceNameValue = SafeFindViewById<TextView>(Resource.Id.view_appliancesetting_hetsbt_device_name_value);

            ActionOneCell = SafeFindViewById<RelativeLayout>(Resource.Id.view_appliancesetting_hetsbt_action_1_cell);
            ActionTwoCell = SafeFindViewById<RelativeLayout>(Resource.Id.view_appliancesetting_hetsbt_action_2_cell);
            ActionOneIcon = SafeFindViewById<ImageView>(Resource.Id.view_appliancesetting_hetsbt_action_1_icon);
            ActionTwoIcon = SafeFindViewById<ImageView>(Resource.Id.view_appliancesetting_hetsbt_action_2_icon);
            ActionOneValue = SafeFindViewById<TextView>(Resource.Id.view_appliancesetting_hetsbt_action_1_value);
            ActionTwoValue = SafeFindViewById<TextView>(Resource.Id.view_appliancesetting_hetsbt_action_2_value);


            GeneralGroupTitle = SafeFindViewById<TextView>(Resource.Id.view_appliancesetting_hetsbt_settings_general_group_title);
            ActionsGroupTitle = SafeFindViewById<TextView>(Resource.Id.view_appliancesetting_hetsbt_settings_actions_group_title);

            AntennaCell = SafeFindViewById<RelativeLayout>(Resource.Id.view_appliancesetting_hetsbt_antenna_cell);
            AntennaFormattedValueLabel = SafeFindViewById<TextView>(Resource.Id.view_appliancesetting_hetsbt_antenna_value);

            UpdatingTimeIndicator = SafeFindViewById<ProgressBar>(Resource.Id.view_appliancesetting_hetsbt_updating_time_indicator);
            SetTimeCell = SafeFindViewById<RelativeLayout>(Resource.Id.view_appliancesetting_hetsbt_time_cell);
            UpdatingTimeIcon = SafeFindViewById<ImageView>(Resource.Id.view_appliancesetting_hetsbt_time_updating_icon);
            TimeDetail = SafeFindViewById<TextView>(Resource.Id.view_appliancesetting_hetsbt_time_detail);

            NotificationGroupTitle = SafeFindViewById<TextView>(Resource.Id.view_appliancesetting_hetsbt_settings_notification_group_title);

            NotificationsSwitch = SafeFindViewById<Switch>(Resource.Id.view_appliancesetting_hetsbt_notifications_switch);
            NotificationCell = SafeFindViewById<RelativeLayout>(Resource.Id.view_appliancesetting_hetsbt_notification_cell);

            VibrationSwitch = SafeFindViewById<Switch>(Resource.Id.view_appliancesetting_hetsbt_vibration_switch);
            VibrationCell = SafeFindViewById<RelativeLayout>(Resource.Id.view_appliancesetting_hetsbt_vibration_cell);
            VibrationExternalCell = SafeFindViewById<RelativeLayout>(Resource.Id.view_appliancesetting_hetsbt_vibration_external_cell);

            BetaInfoBox = SafeFindViewById<ConstraintLayout>(Resource.Id.view_appliancesetting_hetsbt_beta_info);
            // The text view is searched only inside BetaInfoBox, so it depends on the box having
            // been found on the line above.
            BetaInfoText = BetaInfoBox.FindViewById<TextView>(Resource.Id.view_appliancesetting_hetsbt_beta_info_text);
            // This text is set once here and never bound; only the box's visibility is bound, to
            // ShowNotificationInfoBox.
            BetaInfoText.Text = Strings.DevicesettingHetsbtSettingNotificationBeta;

        }

        protected override void CreateBindings()
        {
            // The view model's label builder supplies the value translator that turns the selected
            // Antenna value into display text.
            var labelBuilder = ViewModel.Label;
            // Nothing bound on this set takes effect until set.Apply() at the end of the method.
            var set = this.CreateBindingSet<ApplianceSettingsHetsbtActivity, ApplianceSettingsHetsbtViewModel>(ViewModel);

            set.Bind(SupportActionBar)
               .For(bar => bar.Title)
               .To(vm => vm.Title);

            set.Bind(BusyIndicator)
                .For(v => v.BindVisible())
                .To(vm => vm.Busy);

            set.Bind(BusyMask)
                .For(v => v.BindVisible())
                .To(vm => vm.Busy);

            set.Bind(BusyLabel)
                .To(vm => vm.BusyLabel);

            set.Bind(ErrorLabel)
                .To(vm => vm.ErrorMessage);

            set.Bind(ErrorBox)
                .For(v => v.BindVisible())
                .To(vm => vm.HasErrorMessage);

            set.Bind(ErrorShadow)
                .For(v => v.BindVisible())
                .To(vm => vm.HasErrorMessage);

            set.Bind(DeviceNameCell)
               .For(v => v.BindClick())
               .To(vm => vm.TriggerRenameDeviceCommand);

            set.Bind(DeviceNameValue)
                .To(vm => vm.DeviceName);

            set.Bind(SetTimeCell)
               .For(v => v.BindClick())
               .To(vm => vm.SetTimeCommand);

            set.Bind(UpdatingTimeIndicator)
                .For(v => v.BindVisible())
                .To(vm => vm.IsUpdatingTimeState);

            // The Not combiner makes the icon the inverse of the progress indicator: while
            // IsUpdatingTimeState is true the spinner shows and the icon hides, and the reverse
            // when it is false.
            set.Bind(UpdatingTimeIcon)
               .For(v => v.BindVisible())
               .ByCombining(ValueCombiners.Not, vm => vm.IsUpdatingTimeState);

            set.Bind(TimeDetail)
                .To(vm => vm.DeviceDate)
                .WithConversion(new DateTimeToShortStringConverter());

            // The parameter packs the byte 5 together with the cell itself, so
            // TriggerChangeValueCommand receives both the value key and the view it came from.
            set.Bind(AntennaCell)
                .For(v => v.BindClick())
                .To(vm => vm.TriggerChangeValueCommand)
                .CommandParameter(new SelectableValueContainer((byte)5, AntennaCell));

            set.Bind(AntennaFormattedValueLabel)
                .To(vm => vm.Settings.SelectedAntenna)
                .WithConversion(labelBuilder.ValueTranslatorFor(typeof(Antenna)));

            // The same command serves both channel cells; the parameter picks the channel, 0 for
            // action one and 1 for action two.
            set.Bind(ActionOneCell)
                .For(v => v.BindClick())
                .To(vm => vm.TriggerShowChannelSettingsCommand)
                .CommandParameter(0);

            set.Bind(ActionOneValue)
                .To(vm => vm.ChannelOneName);

            // The category is converted to a drawable name, which BindDrawableName then loads into
            // the icon.
            set.Bind(ActionOneIcon)
                .For(i => i.BindDrawableName())
                .To(vm => vm.ChannelOneCategory)
                .WithConversion(new AndroidCategoryToIconConverter(false));

            set.Bind(ActionTwoCell)
                .For(v => v.BindClick())
                .To(vm => vm.TriggerShowChannelSettingsCommand)
                .CommandParameter(1);

            set.Bind(ActionTwoValue)
                .To(vm => vm.ChannelTwoName);

            set.Bind(ActionTwoIcon)
                .For(i => i.BindDrawableName())
                .To(vm => vm.ChannelTwoCategory)
                .WithConversion(new AndroidCategoryToIconConverter(false));

            set.Bind(NotificationGroupTitle)
               .For(nl => nl.BindVisible())
               .To(vm => vm.CanChangeNotificationSettings);

            set.Bind(BetaInfoBox)
                .For(v => v.BindVisible())
                .To(vm => vm.ShowNotificationInfoBox);

            // TwoWay so that flipping the switch writes IsSendPushNotifications back to the view
            // model, which also drives the vibration cells' visibility below.
            set.Bind(NotificationsSwitch)
                .To(vm => vm.IsSendPushNotifications)
                .TwoWay();

            // Tapping anywhere on the cell runs ToggleNotifications, not only tapping the switch.
            set.Bind(NotificationCell)
                .For(v => v.BindClick())
                .To(vm => vm.ToggleNotifications);

            set.Bind(NotificationCell)
                .For(v => v.BindVisible())
                .To(vm => vm.CanChangeNotificationSettings);

            set.Bind(VibrationSwitch)
                .To(vm => vm.IsVibrateOnNotification)
                .TwoWay();

            set.Bind(VibrationCell)
                .For(v => v.BindClick())
                .To(vm => vm.ToggleVibrationOnNotification);

            // The And combiner shows the cell only when all three flags are true. For example,
            // with notifications on and changeable but CanChangeVibrationSettingsInApp false, it
            // stays hidden.
            set.Bind(VibrationCell)
                .For(v => v.BindVisible())
                .ByCombining(ValueCombiners.And, vm => vm.IsSendPushNotifications, vm => vm.CanChangeNotificationSettings, vm => vm.CanChangeVibrationSettingsInApp);

            set.Bind(VibrationExternalCell)
                .For(v => v.BindClick())
                .To(vm => vm.OpenExternalNotificationSettings);

            // This mirrors the in-app vibration cell but uses
            // CanOnlyChangeVibrationSettingsExternally as its third flag, so those two view-model
            // flags decide which vibration cell appears.
            set.Bind(VibrationExternalCell)
               .For(v => v.BindVisible())
               .ByCombining(ValueCombiners.And, vm => vm.IsSendPushNotifications, vm => vm.CanChangeNotificationSettings,
                            vm => vm.CanOnlyChangeVibrationSettingsExternally);


            // Maps CanChangeDeviceSettings to opacity: true gives 1, false gives 0.3. It is paired
            // with the Clickable bindings so a dimmed cell also ignores taps.
            var disableAlphaConverter = new BooleanToFloatValueConverter(1f, 0.3f);
            set.Bind(SetTimeCell)
                .For(v => v.Alpha)
                .To(vm => vm.CanChangeDeviceSettings)
                .WithConversion(disableAlphaConverter);

            set.Bind(SetTimeCell)
                .For(v => v.Clickable)
                .To(vm => vm.CanChangeDeviceSettings);


            set.Bind(AntennaCell)
                .For(v => v.Alpha)
                .To(vm => vm.CanChangeDeviceSettings)
                .WithConversion(disableAlphaConverter);

            set.Bind(AntennaCell)
                .For(v => v.Clickable)
                .To(vm => vm.CanChangeDeviceSettings);

            // Visibility depends on HasRootAccess, separately from the enabled state. A cell can
            // therefore be visible but dimmed, or hidden entirely.
            set.Bind(SetTimeCell)
                .For(v => v.BindVisible())
                .To(vm => vm.HasRootAccess);

            set.Bind(AntennaCell)
                .For(v => v.BindVisible())
                .To(vm => vm.HasRootAccess);

            // The interaction bindings are OneWay: the view model hands its interaction objects to
            // the activity's setters, and nothing flows back.
            set.Bind(this)
               .For(t => t.DirectWarningInteraction)
               .To(vm => vm.DirectWarningInteraction)
               .OneWay();

            set.Bind(this)
               .For(t => t.SelectValueInteraction)
               .To(vm => vm.SelectValueInteraction)
               .OneWay();

            set.Bind(this)
               .For(t => t.RenameDeviceInteraction)
               .To(vm => vm.RenameDeviceInteraction)
               .OneWay();

            set.Apply();
        }

        /// <summary>
        /// Opens a cancellable prompt prefilled with args.Value. Pressing the action button passes
        /// the result to OnRenameDeviceSubmitted.
        /// </summary>
        private void OnRenameDeviceRequested(object sender, MvxValueEventArgs<string> args)
        {
            var renamePromptConfig = new PromptConfig
            {
                Title = Strings.DeviceEditnameTitle,
                Message = Strings.DeviceEditnameDescription,
                Text = args.Value,
                InputType = InputType.Name,
                IsCancellable = true,
                OnAction = OnRenameDeviceSubmitted
            };

            UserDialogs.Instance.Prompt(renamePromptConfig);
        }

        /// <summary>
        /// This is async void because it is a dialog callback with no caller to await it. It
        /// returns without doing anything when the prompt was cancelled or CanExecute rejects the
        /// entered text.
        /// </summary>
        private async void OnRenameDeviceSubmitted(PromptResult result)
        {
            if (!result.Ok || !ViewModel.SetDeviceNameCommand.CanExecute(result.Text))
            {
                return;
            }

            try
            {
                // Because of ConfigureAwait(false), the code after the await, including the catch
                // block, is not tied to the UI thread.
                await ViewModel.SetDeviceNameCommand.ExecuteAsync(result.Text).ConfigureAwait(false);
            }
            catch (InvalidApplianceNameException exception)
            {
                // Only InvalidApplianceNameException is handled here; it is shown in an alert
                // together with the device name validity rules text. Any other exception is not
                // caught in this method.
                UserDialogs.Instance.Alert(Strings.DeviceNameValidityrules, exception.Message);
            }
        }

        protected override void OnDestroy()
        {
            // When the activity is destroyed without finishing, the interaction properties are
            // cleared, and the RenameDeviceInteraction setter disposes its subscription along the
            // way.
            if (!IsFinishing)
            {
                RenameDeviceInteraction = null;
                DirectWarningInteraction = null;
            }

            // This runs on both paths, so the rename subscription is released whether or not the
            // activity is finishing.
            UnsubscribeInteractions();

            base.OnDestroy();
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose can be reached apart from OnDestroy, so it releases the subscription as
            // well. A second call does nothing because the field has already been set to null.
            UnsubscribeInteractions();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Safe to call repeatedly: the null-conditional Dispose and the reset to null make later
        /// calls no-ops.
        /// </summary>
        private void UnsubscribeInteractions()
        {
            _renameDeviceInteractionSubscription?.Dispose();
            _renameDeviceInteractionSubscription = null;
        }

        /// <summary>
        /// The base class calls this with the chosen values, and it forwards the whole collection
        /// to the view model's SetValueCommand through Commands.Dispatch.
        /// </summary>
        protected override void DispatchSetValueCommand(SelectableValueCollection collection)
        {
            Commands.Dispatch(ViewModel.SetValueCommand, collection);
        }

        #endregion
    }
}
