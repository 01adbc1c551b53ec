/*
 * Shows the settings screen for one appliance type and keeps it in step with
 * ApplianceSettingsHetsbtViewModel. UpdateViewReferences looks up the views in the layout, and
 * CreateBindings then binds them to the view model's properties and commands, so the lookup has to
 * run first. A rename request from the view model arrives through RenameDeviceInteraction, opens a
 * text prompt, and the entered name goes back through SetDeviceNameCommand. The one subscription
 * field is shared by the interaction setter, OnDestroy and Dispose, and each of them releases it.
 * Antenna selection goes through the base class's value selection and returns through
 * DispatchSetValueCommand.
 */
using Acr.UserDialogs;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Google.Android.Material.AppBar;
using Torvitec.BleApp.Android.Presenters.Attributes;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Torvitec.BleApp.Android.Converters;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Converters;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Settings;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.BleApp.Core.Models.Settings.Devices.HETSBT;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.ViewModels.TabOverview;
using Torvitec.Core.Input;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using System;
using System.Diagnostics.CodeAnalysis;
using static Google.Android.Material.Chip.Chip;

namespace Torvitec.BleApp.Android.Fragments
{
    /// <summary>
    /// Presents the fragment as a tab of TabOverviewViewModel, with a translated title key, a tab
    /// icon and the tab and navigation ids given here.
    /// </summary>
    [TranslatedTabLayoutPresentation(
        "taboverview_settings_title",
        Resource.Mipmap.tab_icon_settings,
        Resource.Id.taboverview_settings_tab_item,
        Resource.Id.nav_taboverview_settings,
        typeof(TabOverviewViewModel),
        false)]
    [RegisterAttribute("eu.torvitec.ast.telnotra.ApplianceSettingsHetsbtFragment")]
    public class ApplianceSettingsHetsbtFragment : SelectableValueBindingFragment<ApplianceSettingsHetsbtViewModel>
    {
        /// <summary>
        /// Subscription to the current rename interaction; it is disposed whenever the interaction
        /// is replaced, and again in UnsubscribeInteractions.
        /// </summary>
        private IDisposable _renameDeviceInteractionSubscription;

        /// <summary>
        /// The getter always returns null, so this property can only be the target of a one-way
        /// binding. Assigning it moves the subscription to the new interaction.
        /// </summary>
        public IMvxInteraction<string> RenameDeviceInteraction
        {
            get { return null; }
            set
            {
                // The old subscription is disposed first, so replacing the interaction does not
                // leave two handlers that each open a prompt.
                if (_renameDeviceInteractionSubscription is not null)
                {
                    _renameDeviceInteractionSubscription.Dispose();
                }

                if (value is not null)
                {
                    // A weak subscription means the interaction does not keep this fragment alive
                    // by holding its handler.
                    _renameDeviceInteractionSubscription = value.WeakSubscribe<string>(OnRenameDeviceRequested);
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

        protected ConstraintLayout BetaInfoBox { get; set; }

        protected TextView BetaInfoText { get; set; }

        /// <summary>
        /// Layout whose ids are looked up in UpdateViewReferences; every id used below must exist
        /// in it.
        /// </summary>
        protected override int ContentLayout => Resource.Layout.fragment_apptab_appliance_settings_hetsbt;
        public ApplianceSettingsHetsbtFragment() : base()
        {
        }
        public ApplianceSettingsHetsbtFragment(IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            // The base call runs first; Toolbar, the busy views and the error views used in
            // CreateBindings are not assigned in this method.
            base.UpdateViewReferences();

            ContentView = FindViewById<ViewGroup>(Resource.Id.applianceSettingsHetsbt_content);

            DeviceNameCell = FindViewById<RelativeLayout>(Resource.Id.applianceSettingsHetsbt_deviceNameCell);
            DeviceNameValue = FindViewById<TextView>(Resource.Id.applianceSettingsHetsbt_deviceName);

            ActionOneCell = FindViewById<RelativeLayout>(Resource.Id.applianceSettingsHetsbt_actionOneCell);
            ActionTwoCell = FindViewById<RelativeLayout>(Resource.Id.applianceSettingsHetsbt_actionTwoCell);

            ActionOneIcon = FindViewById<ImageView>(Resource.Id.applianceSettingsHetsbt_actionOneIcon);
            ActionTwoIcon = FindViewById<ImageView>(Resource.Id.applianceSettingsHetsbt_actionTwoIcon);

            ActionOneValue = FindViewById<TextView>(Resource.Id.applianceSettingsHetsbt_actionOneValue);
            ActionTwoValue = FindViewById<TextView>(Resource.Id.applianceSettingsHetsbt_actionTwoValue);

            GeneralGroupTitle = FindViewById<TextView>(Resource.Id.applianceSettingsHetsbt_generalGroupTitle);
            ActionsGroupTitle = FindViewById<TextView>(Resource.Id.applianceSettingsHetsbt_actionsGroupTitle);

            AntennaCell = FindViewById<RelativeLayout>(Resource.Id.applianceSettingsHetsbt_antennaCell);
            AntennaFormattedValueLabel = FindViewById<TextView>(Resource.Id.applianceSettingsHetsbt_antennaLabelValue);

            UpdatingTimeIndicator = FindViewById<ProgressBar>(Resource.Id.applianceSettingsHetsbt_actionOneIndicatingIndicator);

            SetTimeCell = FindViewById<RelativeLayout>(Resource.Id.applianceSettingsHetsbt_setTimeCell);
            UpdatingTimeIcon = FindViewById<ImageView>(Resource.Id.applianceSettingsHetsbt_setTimeIcon);
            TimeDetail = FindViewById<TextView>(Resource.Id.applianceSettingsHetsbt_setTimeDetail);
        }

        [SuppressMessage("ReSharper", "UnusedVariable", Justification = "for better readability and ease of maintenance")]
        protected override void CreateBindings()
        {
            base.CreateBindings();

            // Supplies the converter that turns the selected Antenna value into display text for
            // the antenna label.
            var translator = ViewModel.Label;

            var set = this.CreateBindingSet<ApplianceSettingsHetsbtFragment, ApplianceSettingsHetsbtViewModel>(ViewModel);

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
            // The Not combiner inverts IsUpdatingTimeState, so the icon and the progress bar swap
            // places: when the state is true the bar shows and the icon hides, and when it is
            // false the reverse happens.
            set.Bind(UpdatingTimeIcon).For(v => v.BindVisible()).ByCombining(ValueCombiners.Not, vm => vm.IsUpdatingTimeState);
            set.Bind(TimeDetail).To(vm => vm.DeviceDate).WithConversion(new DateTimeToShortStringConverter(), null);


            // The parameter pairs ValueIdentifier.Antenna with the tapped cell, so the command
            // knows which value to offer for selection and which view started the request.
            set.Bind(AntennaCell).For(v => v.BindClick()).To(vm => vm.TriggerChangeValueCommand).CommandParameter(new SelectableValueContainer(ValueIdentifier.Antenna, AntennaCell));
            set.Bind(AntennaFormattedValueLabel).To(vm => vm.Settings.SelectedAntenna).WithConversion(translator.ValueTranslatorFor(typeof(Antenna)), null);

            // Both channel cells use the same command, and the parameter picks the channel: 0
            // here, 1 for the second cell.
            set.Bind(ActionOneCell).For(v => v.BindClick()).To(vm => vm.TriggerShowChannelSettingsCommand).CommandParameter(0);
            set.Bind(ActionOneValue).To(vm => vm.ChannelOneName);
            set.Bind(ActionOneIcon).For(i => i.BindDrawableName()).To(vm => vm.ChannelOneCategory).WithConversion(new AndroidCategoryToIconConverter(), null);

            set.Bind(ActionTwoCell).For(v => v.BindClick()).To(vm => vm.TriggerShowChannelSettingsCommand).CommandParameter(1);
            set.Bind(ActionTwoValue).To(vm => vm.ChannelTwoName);
            set.Bind(ActionTwoIcon).For(i => i.BindDrawableName()).To(vm => vm.ChannelTwoCategory).WithConversion(new AndroidCategoryToIconConverter(), null);

            // Maps CanChangeDeviceSettings to opacity: true gives 1 (fully opaque) and false gives
            // 0.3 (dimmed).
            var enablingConverter = new BooleanToFloatValueConverter(1, 0.3f);

            set.Bind(SetTimeCell).For(v => v.Alpha).To(vm => vm.CanChangeDeviceSettings).WithConversion(enablingConverter, null);
            // Clickable follows the same flag, so a dimmed cell also stops taking taps instead of
            // only looking disabled.
            set.Bind(SetTimeCell).For(v => v.Clickable).To(vm => vm.CanChangeDeviceSettings);

            set.Bind(AntennaCell).For(v => v.Alpha).To(vm => vm.CanChangeDeviceSettings).WithConversion(enablingConverter, null);
            set.Bind(AntennaCell).For(v => v.Clickable).To(vm => vm.CanChangeDeviceSettings);

            // HasRootAccess hides these two cells entirely, whatever CanChangeDeviceSettings says;
            // the alpha and clickable bindings only matter while the cells are visible.
            set.Bind(SetTimeCell).For(v => v.BindVisible()).To(vm => vm.HasRootAccess);
            set.Bind(AntennaCell).For(v => v.BindVisible()).To(vm => vm.HasRootAccess);


            // These bindings are OneWay because the interaction properties are only written;
            // RenameDeviceInteraction's getter, for example, returns null.
            set.Bind(this).For(t => t.DirectWarningInteraction).To(vm => vm.DirectWarningInteraction).OneWay();
            set.Bind(this).For(t => t.SelectValueInteraction).To(vm => vm.SelectValueInteraction).OneWay();
            set.Bind(this).For(t => t.RenameDeviceInteraction).To(vm => vm.RenameDeviceInteraction).OneWay();

            // A long press on the general group title opens the device log list; a plain tap does
            // nothing here.
            set.Bind(GeneralGroupTitle).For(v => v.BindLongClick()).To(vm => vm.TriggerShowDeviceLogListCommand);

            // Nothing bound above takes effect until the set is applied.
            set.Apply();
        }

        /// <summary>
        /// Opens a cancellable name prompt that is prefilled with the current name carried in
        /// args.Value; confirming it calls OnRenameDeviceSubmitted.
        /// </summary>
        private void OnRenameDeviceRequested(object sender, MvxValueEventArgs<string> args)
        {
            UserDialogs.Instance.Prompt(new PromptConfig
            {
                Title = Strings.DeviceEditnameTitle,
                Message = Strings.DeviceEditnameDescription,
                Text = args.Value,
                InputType = Acr.UserDialogs.InputType.Name,
                IsCancellable = true,
                OnAction = OnRenameDeviceSubmitted,
                AndroidStyleId = Resource.Style.TelnoTraTheme_DialogPrompt_Android
            });
        }

        private async void OnRenameDeviceSubmitted(PromptResult result)
        {
            // A cancelled prompt, or a name the command refuses in CanExecute, ends here and shows
            // no message.
            if (!result.Ok || !ViewModel.SetDeviceNameCommand.CanExecute(result.Text)) return;

            // A name that passes CanExecute can still be rejected while the command runs; that
            // rejection is raised as InvalidApplianceNameException.
            try
            {
                await ViewModel.SetDeviceNameCommand.ExecuteAsync(result.Text).ConfigureAwait(false);
            }
            catch (InvalidApplianceNameException e)
            {
                // Shows the name validity rules together with the exception's message, so the user
                // sees both the general rules and the specific reason.
                UserDialogs.Instance.Alert(Strings.DeviceNameValidityrules, e.Message, null);
            }
        }

        public override void OnDestroy()
        {
            // While the fragment is still attached, the interaction properties are cleared through
            // their setters; for RenameDeviceInteraction this disposes the subscription.
            if (!IsDetached)
            {
                RenameDeviceInteraction = null;
                DirectWarningInteraction = null;
            }

            // Runs whether or not the fragment is detached, so the rename subscription is released
            // in both cases.
            UnsubscribeInteractions();

            base.OnDestroy();
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose can also run without OnDestroy, so it releases the subscription as well.
            // Running it twice does no harm, because the field is null after the first call.
            UnsubscribeInteractions();

            base.Dispose(disposing);
        }

        private void UnsubscribeInteractions()
        {
            _renameDeviceInteractionSubscription?.Dispose();
            // Setting the field to null lets a later call skip it through the null-conditional.
            _renameDeviceInteractionSubscription = null;
        }

        /// <summary>
        /// Called by the base value-selection flow with the chosen values, such as a new antenna
        /// selection, and passes them on to the view model's SetValueCommand.
        /// </summary>
        protected override void DispatchSetValueCommand(SelectableValueCollection collection)
        {
            ViewModel.SetValueCommand.Dispatch(collection);
        }
    }
}
