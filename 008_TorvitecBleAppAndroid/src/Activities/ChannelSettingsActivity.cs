/*
 * Shows and edits the settings of one channel by binding Android views to a
 * ChannelSettingsViewModel. UpdateViewReferences fills the view fields, and CreateBindings then
 * ties them to view-model properties and commands, so the bindings use whatever those lookups
 * returned. Three interactions reach the activity through one-way bindings. The rename
 * interaction's setter subscribes a handler that opens a prompt, and the submitted name goes back
 * through SetChannelNameCommand. Trigger-type and holding-time choices travel as
 * SelectableValueContainer parameters, and the chosen collection returns through
 * DispatchSetValueCommand.
 */
using System;
using Acr.UserDialogs;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Converters;
using Torvitec.App.Android.Extensions;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.BleApp.Android.Converters;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Localization;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Settings.Devices.HETSBT;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.Core.Input;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace Torvitec.BleApp.Android.Activities;

[Activity(ScreenOrientation = ScreenOrientation.SensorPortrait, Theme = "@style/AppTheme", Exported = false, Name = "eu.torvitec.ast.telnotra.ChannelSettingsActivity")]
[MvvmCross.Platforms.Android.Presenters.Attributes.MvxActivityPresentation]
public class ChannelSettingsActivity : SelectableValueBindingActivity<ChannelSettingsViewModel>
{
    /// <summary>
    /// Backing field for RenameChannelInteraction; the property setter moves the Requested
    /// subscription whenever this field changes.
    /// </summary>
    private IMvxInteraction<IChannel> _renameChannelInteraction;
    
    protected RelativeLayout ChannelActivationCell;
    protected Switch ChannelActivationSwitch;
    protected TextView ActivationLabel;

    protected LinearLayout SettingsCell;

    protected RelativeLayout NameCell;
    protected RelativeLayout CategoryCell;
    protected RelativeLayout TriggerTypeCell;
    protected RelativeLayout TimespanCell;

    protected TextView TriggerTypeValue;
    protected TextView HoldingTimeValue;
    protected TextView NameCellValue;
    protected TextView CategoryValue;
    protected ImageView CategoryIcon;
    protected TextView TriggerGroup;
        
    public ChannelSettingsActivity() : base()
    {
    }

    public ChannelSettingsActivity(IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership)
    { }

    /// <summary>
    /// Assigns the view fields that CreateBindings binds; the base call runs first so inherited
    /// references are set before these.
    /// </summary>
    protected override void UpdateViewReferences()
    {
        base.UpdateViewReferences();
        ChannelActivationCell = SafeFindViewById<RelativeLayout>(Resource.Id.channelActivationCell);
        ActivationLabel = SafeFindViewById<TextView>(Resource.Id.activationLabel);
        ChannelActivationSwitch = SafeFindViewById<Switch>(Resource.Id.channelActivationSwitch);
        SettingsCell = SafeFindViewById<LinearLayout>(Resource.Id.settingsCell);
        NameCell = SafeFindViewById<RelativeLayout>(Resource.Id.nameCell);
        CategoryCell = SafeFindViewById<RelativeLayout>(Resource.Id.categoryCell);
        TriggerTypeCell = SafeFindViewById<RelativeLayout>(Resource.Id.triggerTypeCell);
        TimespanCell = SafeFindViewById<RelativeLayout>(Resource.Id.timespanCell);

        NameCellValue = SafeFindViewById<TextView>(Resource.Id.nameCellValue);
        TriggerTypeValue = SafeFindViewById<TextView>(Resource.Id.triggerTypeValue);
        // The holding-time text lives in the view whose id is timespanValue.
        HoldingTimeValue = SafeFindViewById<TextView>(Resource.Id.timespanValue);
        CategoryValue = SafeFindViewById<TextView>(Resource.Id.categoryValue);
        CategoryIcon = SafeFindViewById<ImageView>(Resource.Id.categoryIcon);
        TriggerGroup = SafeFindViewById<TextView>(Resource.Id.triggerGroup);
    }

    protected override void CreateBindings()
    {
        // Supplies per-type value translators that turn RelayFunction, RelayHoldingTime and
        // ChannelCategory values into display labels.
        var labelBuilder = ViewModel.Label;

        var viewBindingMap = this.CreateBindingSet<ChannelSettingsActivity, ChannelSettingsViewModel>(ViewModel);

        viewBindingMap
            .Bind(SupportActionBar)
            .For(bar => bar.Title)
            .To(vm => vm.Title);

        viewBindingMap
            .Bind(BusyIndicator)
            .For(v => v.BindVisible())
            .To(vm => vm.Busy);

        viewBindingMap
            .Bind(BusyMask)
            .For(v => v.BindVisible())
            .To(vm => vm.Busy);

        viewBindingMap
            .Bind(BusyLabel)
            .To(vm => vm.BusyLabel);

        viewBindingMap
            .Bind(ErrorLabel)
            .To(vm => vm.ErrorMessage);

        viewBindingMap
            .Bind(ErrorBox)
            .For(v => v.BindVisible())
            .To(vm => vm.HasErrorMessage);

        viewBindingMap
            .Bind(ErrorShadow)
            .For(v => v.BindVisible())
            .To(vm => vm.HasErrorMessage);
        
        // The switch and the settings cell below both follow IsEnabled, so the settings block is
        // hidden while the channel is switched off.
        viewBindingMap
            .Bind(ChannelActivationSwitch)
            .To(vm => vm.IsEnabled);

        viewBindingMap
            .Bind(ChannelActivationCell)
            .For(v => v.BindVisible())
            .To(vm => vm.CanChangeChannelActivation);
        
        viewBindingMap
            .Bind(SettingsCell)
            .For(v => v.BindVisible())
            .To(vm => vm.IsEnabled);
        
        viewBindingMap
            .Bind(NameCell)
            .For(v => v.BindClick())
            .To(vm => vm.TriggerRenameChannelCommand);

        viewBindingMap
            .Bind(NameCellValue)
            .To(vm => vm.ChannelName);
        
        // The cell passes itself as the command parameter, unlike the value cells, which wrap a
        // selectable value together with their cell.
        viewBindingMap
            .Bind(CategoryCell)
            .For(v => v.BindClick())
            .To(vm => vm.TriggerChangeCategoryValueCommand)
            .CommandParameter(CategoryCell);
        
        viewBindingMap
            .Bind(CategoryIcon)
            .For(i => i.BindDrawableName())
            .To(vm => vm.Category)
            .WithConversion(new AndroidCategoryToIconConverter(false, false));
        
        // The container is built once, when bindings are created, so it keeps the object
        // ChannelRelayFunction returned at that moment.
        viewBindingMap
            .Bind(TriggerTypeCell)
            .For(v => v.BindClick())
            .To(vm => vm.TriggerChangeValueCommand)
            .CommandParameter(new SelectableValueContainer(ViewModel.ChannelRelayFunction, TriggerTypeCell));

        viewBindingMap
            .Bind(TriggerTypeValue)
            .To(vm => vm.RelayFunctionValue)
            .WithConversion(labelBuilder.ValueTranslatorFor(typeof(RelayFunction)));

        // As with the trigger type, the holding-time object is captured here when the binding is
        // made.
        viewBindingMap
            .Bind(TimespanCell)
            .For(v => v.BindClick())
            .To(vm => vm.TriggerChangeValueCommand)
            .CommandParameter(new SelectableValueContainer(ViewModel.ChannelRelayHoldingTime, TimespanCell));

        viewBindingMap
            .Bind(HoldingTimeValue)
            .To(vm => vm.RelayHoldingTimeValue)
            .WithConversion(labelBuilder.ValueTranslatorFor(typeof(RelayHoldingTime)));

        viewBindingMap
            .Bind(CategoryValue)
            .To(vm => vm.Category)
            .WithConversion(labelBuilder.ValueTranslatorFor(typeof(ChannelCategory)));

        // One converter instance serves both alpha bindings, built with 1 and 0.3 as its two alpha
        // values; Clickable follows the same CanChangeDeviceSettings flag, so these cells also
        // stop taking taps when that flag is false.
        var booleanToFloatValueConverter = new BooleanToFloatValueConverter(1f, 0.3f);

        viewBindingMap
            .Bind(TriggerTypeCell)
            .For(v => v.Alpha)
            .To(vm => vm.CanChangeDeviceSettings)
            .WithConversion(booleanToFloatValueConverter);

        viewBindingMap
            .Bind(TriggerTypeCell)
            .For(v => v.Clickable)
            .To(vm => vm.CanChangeDeviceSettings);

        viewBindingMap
            .Bind(TimespanCell)
            .For(v => v.Alpha)
            .To(vm => vm.CanChangeDeviceSettings)
            .WithConversion(booleanToFloatValueConverter);

        viewBindingMap
            .Bind(TimespanCell)
            .For(v => v.Clickable)
            .To(vm => vm.CanChangeDeviceSettings);
        
        // The trigger group header and the trigger-type cell are shown only with root access.
        viewBindingMap
            .Bind(TriggerGroup)
            .For(v => v.BindVisible())
            .To(vm => vm.HasRootAccess);

        viewBindingMap
            .Bind(TriggerTypeCell)
            .For(v => v.BindVisible())
            .To(vm => vm.HasRootAccess);

        // Both flags must be true for the timespan cell to show. With root access but
        // CanEditChannelHoldingTime false, the And combiner yields false and the cell is hidden.
        viewBindingMap
            .Bind(TimespanCell)
            .For(v => v.BindVisible())
            .ByCombining(ValueCombiners.And, 
                vm => vm.CanEditChannelHoldingTime,
                vm => vm.HasRootAccess);
        
        // These one-way bindings hand the view model's interaction objects to this activity's
        // properties, whose setters attach the handlers that open dialogs.
        viewBindingMap
            .Bind(this)
            .For(t => t.DirectWarningInteraction)
            .To(vm => vm.DirectWarningInteraction)
            .OneWay();
        
        viewBindingMap
            .Bind(this)
            .For(t => t.SelectValueInteraction)
            .To(vm => vm.SelectValueInteraction)
            .OneWay();
        
        viewBindingMap
            .Bind(this)
            .For(t => t.RenameChannelInteraction)
            .To(vm => vm.RenameChannelInteraction)
            .OneWay();
        
        viewBindingMap.Apply();
    }
    
    /// <summary>
    /// The setter detaches the handler from the old interaction before storing the new one, so
    /// swapping interactions never leaves two subscriptions. Assigning null only detaches.
    /// </summary>
    public IMvxInteraction<IChannel> RenameChannelInteraction
    {
        get => _renameChannelInteraction;
        set
        {
            if (_renameChannelInteraction != null)
            {
                _renameChannelInteraction.Requested -= OnRenameChannelRequested;
            }

            _renameChannelInteraction = value;

            if (_renameChannelInteraction != null)
            {
                _renameChannelInteraction.Requested += OnRenameChannelRequested;
            }
        }
    }
        
    protected override int ContentLayout => Resource.Layout.activity_channel_settings;
        
    /// <summary>
    /// Opens a cancellable prompt prefilled with the requested channel's current name, and passes
    /// the user's answer to OnRenameChannelSubmitted.
    /// </summary>
    void OnRenameChannelRequested(object sender, MvxValueEventArgs<IChannel> args)
    {
        UserDialogs.Instance.Prompt(new PromptConfig
        {
            Title = Strings.DevicesettingRenameChannelTitle,
            Message = Strings.DevicesettingRenameChannelDescription,
            Text = args.Value.Name.ToString(),
            InputType = Acr.UserDialogs.InputType.Name,
            IsCancellable = true,
            OnAction = OnRenameChannelSubmitted,
            AndroidStyleId = Resource.Style.AlertDialogDeviceName
        });
    }

    /// <summary>
    /// This is async void because it serves as the prompt's callback, which cannot await it.
    /// </summary>
    async void OnRenameChannelSubmitted(PromptResult result)
    {
        // A cancelled prompt leaves the name unchanged, and the command is not run.
        if (!result.Ok)
        {
            return;
        }

        try
        {
            await ViewModel
                .SetChannelNameCommand
                .ExecuteAsync(result.Value)
                .ConfigureAwait(false);
        }
        catch (InvalidChannelNameException e)
        {
            // A name the view model rejects is reported in an alert titled with the name validity
            // rules, with the exception's message as its text.
            UserDialogs.Instance.Alert(Strings.DeviceNameValidityrules, e.Message);
        }
    }

    protected override void OnDestroy()
    {
        // When the activity is destroyed without finishing, the rename and warning handlers are
        // detached so the view model's interactions no longer call into this instance.
        if (!IsFinishing)
        {
            RenameChannelInteraction = null;
            DirectWarningInteraction = null;
        }
            
        base.OnDestroy();
    }

    /// <summary>
    /// Sends the value collection the user picked to the view model's SetValueCommand.
    /// </summary>
    protected override void DispatchSetValueCommand(SelectableValueCollection collection)
    {
        ViewModel.SetValueCommand.Dispatch(collection);
    }
}
