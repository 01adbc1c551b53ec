/*
 * View model for a Silent Drive 2 settings screen. Prepare builds one switch item per appliance
 * channel and watches their changes. Each change persists the settings and keeps the last enabled
 * channel from being switched off. With root access, LoadSettingsFromDeviceAsync reads the
 * software version, then loads the menu groups for a fixed set of menu numbers through the base
 * class. It then turns the raw values into parameter item view models. Gate type editing is a
 * two-step round trip: TriggerChangeGateTypValueCommand raises ChangeGateTypInteraction with a
 * selectable list, and SetGateTypeCommand applies and persists the chosen value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Extensions;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.Settings;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Core.ViewModels.TabOverview
{
	/// <summary>
	/// View model for Silent Drive 2 settings.
	/// </summary>
	public class ApplianceSettingsSilentDrive2ViewModel: ApplianceSettingsBaseViewModel<ResidentialConstructionDeviceSettings>, IHasCancelCommand 
	{
		/// <summary>
		/// Menu numbers resolved through GetMenuGroupForMenuNumber and GetMenuForMenuNumber; each
		/// "Activated" number is paired with the matching "HoldingTime" number in
		/// dualParamatersToLoad.
		/// </summary>
		private const byte AutoClosingActivated = 20;
		private const byte AutoClosingParcelPositionActivated = 21;
		private const byte AutoClosingHoldingTime = 36;
		private const byte AutoClosingParcelPositionHoldingTime = 37;
		private const byte AfterglowTimeInternal = 41;
		private const byte Antenna = 101;
		private readonly IMvxIoCProvider _iocProvider;
		private readonly IDiagnosticsDataService _diagnosticsDataService;

		/// <summary>
		/// Backing store for ChannelItems; the read-only wrapper is a view over this list, so the
		/// Clear and Add calls in Prepare show through it.
		/// </summary>
		private readonly List<ChannelSwitchItemViewModel> _channelItems = new List<ChannelSwitchItemViewModel>();
		private IMvxCommand<object> _triggerChangeGateTypValueCommand;
		private bool _viewModelIsVisible;
		private ICommand _closeCommand;
		private ICommand _setGateTypeCommand;
		private SortedDictionary<byte, SortedSet<short>> _rawSettingsLoaded;
		private ObservableCollection<DeviceParameterItemViewModel> _deviceParameterItems;
		/// <summary>
		/// Set just before the channel handler changes CanChangeIsEnabled itself, so that if this
		/// change raises PropertyChanged, the handler skips it once instead of persisting again.
		/// </summary>
		private bool suppressNextPropertyChangedEvent;
		
		/// <summary>
		/// Each pair becomes one DualDeviceParameterItemViewModel, and only when both of its menu
		/// groups returned a non-empty raw setting.
		/// </summary>
		private IList<Tuple<byte, byte>> dualParamatersToLoad = new List<Tuple<byte, byte>> {
			new Tuple<byte, byte>(AutoClosingActivated, AutoClosingHoldingTime), 
			new Tuple<byte, byte>(AutoClosingParcelPositionActivated, AutoClosingParcelPositionHoldingTime), 
		};
		
		/// <summary>
		/// Each entry becomes one DeviceParameterItemViewModel when its menu group returned a
		/// non-empty raw setting.
		/// </summary>
		private IList<byte> singleParametersToload = new List<byte>
		{
			AfterglowTimeInternal, 
			Antenna, 
		};
		
		public IReadOnlyList<ChannelSwitchItemViewModel> ChannelItems { get; }
		
		protected MvxInteraction<SelectableValueCollection> _changeGateTypInteraction = new MvxInteraction<SelectableValueCollection>();
		
		/// <summary>
		/// Assigned in LoadSettingsFromDeviceAsync before the base load runs, so the base call sees
		/// the menu groups collected there.
		/// </summary>
		protected override PropertyBundle PropertiesToLoad { get; set; }
		
		public ApplianceSettingsSilentDrive2ViewModel(
			IMvxIoCProvider mvxIocProvider, 
			IAppliancesService appliancesService,
			IApplianceSettingsService settingsService,
			IApplianceConnectivityFactory applianceConnectivityFactory,
			IKeyChainService keyChainService,
			IDeviceScannerService deviceScannerService,
			ILogger logger, 
			IPermissionsService permissionsService,
			IMvxExtendedNavigationService navigationService, 
			IEssentialsDeviceInfoService deviceInfo, 
			IMvxMessenger messageBus,
			IApplicationConfiguration applicationConfiguration,
			IDiagnosticsDataService diagnosticsDataService  
		)
			: base(
				appliancesService,
				settingsService,
				applianceConnectivityFactory,
				keyChainService,
				deviceScannerService,
				logger,
				permissionsService, 
				navigationService, 
				deviceInfo,
				messageBus, 
				applicationConfiguration
			)
		{
			Guard.NotNull(diagnosticsDataService, nameof(diagnosticsDataService));
			Guard.NotNull(mvxIocProvider, nameof(mvxIocProvider));
			_iocProvider = mvxIocProvider;
			_diagnosticsDataService = diagnosticsDataService;
			// Created once in the constructor; later changes to _channelItems need no new wrapper.
			ChannelItems = new ReadOnlyCollection<ChannelSwitchItemViewModel>(_channelItems);
			_deviceParameterItems = new ObservableCollection<DeviceParameterItemViewModel>();
		}
		
		/// <summary>
		/// Gets the command triggering the gate type selection
		/// </summary>
		public IMvxCommand<object> TriggerChangeGateTypValueCommand
		{
			get
			{
				// Built lazily on first access; bindings then share the same command instance.
				return _triggerChangeGateTypValueCommand
					?? (_triggerChangeGateTypValueCommand = new MvxCommand<object>(TriggerChangeGateTypValue));
			}
		}
		
		/// <summary>
		/// Gets the set and save command for the interaction
		/// </summary>
		public ICommand SetGateTypeCommand
		{
			get
			{
				return _setGateTypeCommand
					?? (_setGateTypeCommand = new MvxCommand<SelectableValueCollection>(DoSetGateType));
			}
		}

		/// <summary>
		/// Gets the interaction for triggering the dialog displaying all selectable gate types
		/// </summary>
		public IMvxInteraction<SelectableValueCollection> ChangeGateTypInteraction
		{
			get { return _changeGateTypInteraction; }
		}
		
		/// <summary>
		/// Gets or sets the list of parameter view model bindings
		/// </summary>
		public ObservableCollection<DeviceParameterItemViewModel> DeviceParameterItems
		{
			get { return _deviceParameterItems; }
			set 
			{ 
				// SetProperty notifies only when the instance changes, and the explicit raise
				// below notifies even when the same instance is assigned again.
				SetProperty(ref _deviceParameterItems, value);
				RaisePropertyChanged(nameof(DeviceParameterItems));
			}
		}
		
		/// <summary>
		/// Initialize all view model properties from the <see cref="Appliance"/> model.
		/// </summary>
		protected override void Prepare(IAppliance appliance)
		{
			base.Prepare(appliance);

			// Cleared first so that calling Prepare again does not add a second set of items.
			_channelItems.Clear();
			for (int i = 0; i < appliance.Channels.Count; i++)
			{
				var channel = appliance.Channels[i];
				ChannelSwitchItemViewModel channelSwitchItem;
				// The enabled count is recomputed for every channel. A channel gets false as the
				// second constructor argument only when it is the single enabled one. Example:
				// channels [enabled, disabled] give false for the first and true for the second;
				// with two enabled channels, both get true.
				if (appliance.Channels.Where(c => c.IsEnabled).ToList().Count <= 1 && channel.IsEnabled)
				{
					channelSwitchItem = new ChannelSwitchItemViewModel(channel, false);
				}
				else
				{
					channelSwitchItem = new ChannelSwitchItemViewModel(channel, true);
				}
				channelSwitchItem.PropertyChanged += OnChannelSwitchItemPropertyChanged;
				_channelItems.Add(channelSwitchItem);
			}
		}
		
		
		/// <summary>
		/// Load the settings from the device (known as Appliance in the BLE App Core)
		/// </summary>
		/// <returns>Represents an asynchronous operation</returns>
		protected async override Task LoadSettingsFromDeviceAsync()
		{
			// Without root access, only the base load runs, and DeviceParameterItems keeps its
			// previous contents.
			if (HasRootAccess == false)
			{
				await base.LoadSettingsFromDeviceAsync().ConfigureAwait(false);	
				return;
			}
			
			State = ViewState.Loading;
			// Version errors are caught inside this call and turned into an error state, so
			// loading continues.
			await LoadSoftwareVersionFromDeviceAsync().ConfigureAwait(false);
			
			// Group numbers are collected as is, so a group shared by several menu numbers appears
			// more than once in the bundle.
			var menuGroups = new List<byte>();
			foreach (var input in singleParametersToload)
			{
				menuGroups.Add(_appliance.GetMenuGroupForMenuNumber(input));
			}
			foreach (var input in dualParamatersToLoad)
			{
				menuGroups.Add(_appliance.GetMenuGroupForMenuNumber(input.Item1));
				menuGroups.Add(_appliance.GetMenuGroupForMenuNumber(input.Item2));
			}
			PropertiesToLoad = new PropertyBundle(menuGroups);
			
			await base.LoadSettingsFromDeviceAsync().ConfigureAwait(false);
			// Loading is set again so the view stays busy while the items are built;
			// AcceptingInput is set only after DeviceParameterItems is replaced.
			State = ViewState.Loading;
			
			// after we know our grouptypes to laod and have a rawsetting, we create dynamically a viewmodel
			var properties = new List<DeviceParameterItemViewModel>();

			foreach (var input in dualParamatersToLoad)
			{
				var firstSetting = new SortedSet<short>();
				var secondSetting = new SortedSet<short>();
				// TryGetValue overwrites the new sets with the stored value, or with null when the
				// group is missing. That is why the check below tests both null and emptiness.
				Settings.RawSettings.TryGetValue(_appliance.GetMenuGroupForMenuNumber(input.Item1), out firstSetting);
				Settings.RawSettings.TryGetValue(_appliance.GetMenuGroupForMenuNumber(input.Item2), out secondSetting);
				if (firstSetting != null && secondSetting != null && firstSetting.Any() && secondSetting.Any())
				{
					var firstMenuDevice = _appliance.GetMenuForMenuNumber(input.Item1);
					var secondMenuDevice = _appliance.GetMenuForMenuNumber(input.Item2);
					// First() on a SortedSet yields the smallest value; for a raw set {3, 7}, the
					// menu is configured with 3.
					firstMenuDevice.SetConfiguredPropertyParameter(firstSetting.First());
					secondMenuDevice.SetConfiguredPropertyParameter(secondSetting.First());

					// IoCConstruct matches these dictionary keys to constructor parameter names,
					// so the keys must stay in step with the item view model's constructor.
					var godItem = this._iocProvider.IoCConstruct<DualDeviceParameterItemViewModel>(new Dictionary<string, object>()
					{
						["appliance"] = _appliance,
						["firstDeviceSettingsProperty"] = firstMenuDevice,
						["secondDeviceSettingsProperty"] = secondMenuDevice
					});
					properties.Add(godItem);
				}
			}

			foreach (var input in singleParametersToload)
			{
				var featureSetting = new SortedSet<short>();
				Settings.RawSettings.TryGetValue(_appliance.GetMenuGroupForMenuNumber(input), out featureSetting);
				if (featureSetting != null && featureSetting.Any())
				{
					var device = _appliance.GetMenuForMenuNumber(input);
					device.SetConfiguredPropertyParameter(featureSetting.First());
					var godItem =  this._iocProvider.IoCConstruct<DeviceParameterItemViewModel>(new Dictionary<string, object>()
					{
						["appliance"] = _appliance,
						["deviceSettingsProperty"] = device,
					});
					properties.Add(godItem);
				}
			}

			// Replaced through the setter so bindings receive a change notification for the whole
			// new collection.
			DeviceParameterItems = new ObservableCollection<DeviceParameterItemViewModel>(properties);
			State = ViewState.AcceptingInput;
		}

		/// <summary>
		/// Load the firmware version from the device 
		/// </summary>
		/// <returns>Represents an asynchronous operation</returns>
		private async Task LoadSoftwareVersionFromDeviceAsync()
		{
			try
			{
				// The version is only fetched when it is null or empty, so repeated loads reuse
				// the value already on the appliance.
				if (string.IsNullOrEmpty(_appliance.SoftwareVersionControlUnit))
				{
					State = ViewState.Loading;
					await _diagnosticsDataService.GetSoftwareVersions(_appliance).ConfigureAwait(false);
				}
			}
			catch (InvalidDeviceConnectionException e)
			{
				// Only these two exception types become an error state; any other exception
				// reaches the caller.
				SetErrorFromException(e);
			}
			catch (ErrorException e)
			{
				SetErrorFromException(e);
			}
		}
		
		/// <summary>
		/// Gets the command to close the view
		/// </summary>
		public ICommand CancelCommand
		{
			get { return _closeCommand ?? (_closeCommand = new MvxAsyncCommand(TriggerClose)); }
		}
		/// <summary>
		/// Gets or sets the formatted value to be displayed as gatetype.
		/// Also handles the persistence of setting the value to the appliance model.
		/// </summary>
		public GateType GateType
		{
			get
			{
				// Appliances whose user configuration is not the Silent Drive 2 type report the
				// default gate type from OperatorGateType.
				if (_appliance.UserConfiguration is SilentDrive2ApplianceUserConfiguration)
				{
					return ((SilentDrive2ApplianceUserConfiguration) (this._appliance.UserConfiguration)).GateType;
				}

				return OperatorGateType.DefaultGateTypeValue;
			}

			set
			{
				// Writes and notifies only when the configuration is the Silent Drive 2 type and
				// the value differs; otherwise assigning does nothing.
				if (_appliance.UserConfiguration is SilentDrive2ApplianceUserConfiguration && ((SilentDrive2ApplianceUserConfiguration) (this._appliance.UserConfiguration)).GateType != value)
				{
					((SilentDrive2ApplianceUserConfiguration) (this._appliance.UserConfiguration)).GateType = value;
					RaisePropertyChanged<GateType>(() => GateType);
				}
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether the gate type can be edited
		/// </summary>
		public bool CanEditGateType
		{
			get { return _appliance.UserConfiguration is SilentDrive2ApplianceUserConfiguration; }
		}
		
		/// <summary>
		/// Triggers the interaction for changing the Gate Type
		/// </summary>
		private void TriggerChangeGateTypValue(object sender)
		{
			if (_appliance.UserConfiguration is SilentDrive2ApplianceUserConfiguration)
			{
				var device = _appliance.UserConfiguration as SilentDrive2ApplianceUserConfiguration;
				// The sender is wrapped into the collection so the value returned through
				// SetGateTypeCommand carries it along.
				var value = new SelectableValueCollection(new SelectableValueContainer(0, sender));

				// Only the granted gate types are offered, and the one equal to the current gate
				// type is flagged as current.
				GenerateSelectableValueCollection(typeof(GateType), device.GrantedGateTypes, value, device.GateType);
				_changeGateTypInteraction.Raise(value);
			}
		}
		
		/// <summary>
		/// Sets the gatetype based on the values parameter
		/// </summary>
		protected virtual void DoSetGateType(SelectableValueCollection values)
		{
			Guard.NotNull(values, nameof(values));
			
			// Only the first entry is used; an empty collection makes First() throw, and a value
			// that is not a GateType makes the cast throw.
			var returnedValue = (GateType) values.First().Value;
			GateType = returnedValue;
			// Persisting is started without awaiting, and InterceptFailures is attached to the
			// task that is returned.
			this.PersistSettingsToModelAsync(true).InterceptFailures();
		}
		
		private void GenerateSelectableValueCollection(Type enumType, IEnumerable possibleValues, SelectableValueCollection output, object currentValue)
		{
			Guard.NotNull(enumType, nameof(enumType));

			output.Title = Label.For(enumType);
			foreach (var value in possibleValues)
			{
				var label = Label.For(value);
				// Equals on the boxed current value compares by enum value, so exactly the entries
				// equal to the current gate type get isCurrent.
				var isCurrent = currentValue.Equals(value);

				output.Add(
					new SelectableValue(
						value,
						label,
						isCurrent
					)
				);
			}
		}
		
		/// <summary>
		/// Associate to any channel item property changed
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event handler arguments</param>
		private void OnChannelSwitchItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Every accepted change persists first and then rebalances the locks. Example: with
			// three enabled channels, switching off two leaves one, which gets CanChangeIsEnabled
			// false. Switching one back on finds two enabled and a locked item, so the first
			// locked item is unlocked again.
			if (!suppressNextPropertyChangedEvent)
			{
				this.PersistSettingsToModelAsync(true).InterceptFailures();

				if (ChannelItems.Where(i => i.IsEnabled).ToList().Count <= 1)
				{
					suppressNextPropertyChangedEvent = true;
					ChannelItems.Where(i => i.IsEnabled).FirstOrDefault().CanChangeIsEnabled = false;
				}
				else if (ChannelItems.Where(i => i.CanChangeIsEnabled == false).ToList().Count > 0)
				{
					suppressNextPropertyChangedEvent = true;
					ChannelItems.Where(i => i.CanChangeIsEnabled == false).FirstOrDefault().CanChangeIsEnabled = true;
				}
			}
			else
			{
				// The skipped event clears the flag, so the next real change is handled again.
				suppressNextPropertyChangedEvent = false;
			}
		}
		
		private Task TriggerClose()
		{
			// Closing goes back to the appliance list rather than closing just one screen.
			return _navigationService.PopTo(typeof(ApplianceListViewModel), null, true);
		}
	}
}
