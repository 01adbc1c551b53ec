using AmplitudeLibrary.Api;
using EngineType = AmplitudeLibrary.Api.EngineType;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.DiagnosticModels;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Menuconcept;
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Core.BlueConnect.Api.Devices;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Extensions.Library;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.DiagnosticData;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using SAL.BlueConnect.API.Keys;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Services
{
    /// <summary>
    /// Implements functionality to get diagnostic data dependent on a connected device.
    /// </summary>
    public class DiagnosticsDataService : IDiagnosticsDataService, IDisposable
    {
        /// <summary>
        /// Refers to a group number in the user level menu of the residential construction.
        /// More information is stated in the specification for the device conditions.
        /// *Important* This is not the menu number for the xml! It relates to the user level.
        /// </summary>
        private const byte MaintenanceMenuNumberResidentialConstruction = 89;

        /// <summary>
        /// Refers to a group number in the user level menu of the commercial construction.
        /// More information is stated in the specification for the device conditions.
        /// *Important* This is not the menu number for the xml! It relates to the user level.
        /// </summary>
        private const byte MaintenanceMenuNumberSilentDrive2 = 28;

        /// <summary>
        /// Provides methods for logging.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Gets a managed instance of a <see cref="IDeviceScannerService"/>.
        /// </summary>
        private IDeviceScannerService _deviceScannerService;

        /// <summary>
        /// Gets the device explorer.
        /// </summary>
        private IDeviceExplorer _deviceExplorer;

        /// <summary>
        /// Gets an instance of <see cref="IAppliancesService"/>.
        /// </summary>
        private IAppliancesService _appliancesService;

        /// <summary>
        /// Kept so Dispose can unsubscribe. The messenger subscription lasts only as long as this
        /// token is held.
        /// </summary>
        private IDisposable _applianceInProximityMessageSubscription;

        /// <summary>
        /// Initializes a new instance of the DiagnosticsDataService class.
        /// </summary>
        /// <param name="deviceExplorerProvider">The device explorer provider to use.</param>
        /// <param name="deviceScannerService">The device scanner service to use.</param>
        /// <param name="appliancesService">The appliances data service to use.</param>
        /// <param name="logger">A service to use for logging.</param>
        /// <param name="messageBus">The messenger used to subscribe to appliance messages.</param>
        public DiagnosticsDataService(Torvitec.App.Core.BlueConnect.Api.Devices.IDeviceExplorerProvider deviceExplorerProvider, IDeviceScannerService deviceScannerService, IAppliancesService appliancesService, ILogger logger, IMvxMessenger messageBus)
        {
            Guard.NotNull(deviceExplorerProvider, nameof(deviceExplorerProvider));
            Guard.NotNull(deviceScannerService, nameof(deviceScannerService));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(appliancesService, nameof(appliancesService));

            _deviceExplorer = deviceExplorerProvider.DeviceExplorer;
            _deviceScannerService = deviceScannerService;
            _appliancesService = appliancesService;
            _logger = logger;

            // The subscription starts in the constructor, so proximity messages can trigger a
            // version read as soon as the service exists.
            _applianceInProximityMessageSubscription = messageBus.Subscribe<ApplianceInProximityMessage>(OnApplianceInProximityMessage);
        }

        /// <inheritdoc />
        public async Task<DiagnosticsDataSet> RefreshDiagnosticsDataSet(IAppliance appliance)
        {
            ////** Attention **
            ////Don't change the logic to get correct information for the diagnostic property panes and
            ////the keys needed for it - all operations must be succeeded.

            // Gets all the needed service data from device
            IReadOnlyList<IServiceData> diagnosticsData;
            IReadOnlyList<IServiceErrorData> errors;

            // Attention: If you get any length problems with the SAL, you have to check the Admin tool !
            var device = _deviceScannerService.ConnectedDeviceById(appliance.DeviceId);
            // These checks run before the command lock is taken. A missing device or missing right
            // therefore fails without holding up other device commands. The rights are those of the
            // reads below: service data, service errors and properties.
            device.EnsureNotEmpty();
            device.EnsureGrantedAction(DeviceAction.READ_SERVICE_DATA);
            device.EnsureGrantedAction(DeviceAction.READ_SERVICE_ERRORS);
            device.EnsureGrantedAction(DeviceAction.GET_PROPERTIES);

            var diagnosticsDataSet = new DiagnosticsDataSet();

            // Important: Show no Menu as long there is no key whilst app initialization process.
            // An application should not force the system to switch from one to another operator/key (bluetooth on/off)
            // after app initialization process even if there is a better usable key. In this case -
            // Only view is useable until the user switches bluetooth off/on and can operate with the better key
            EnsureHasRootKey(appliance.DeviceId);

            /*
             * Attention: Is very important to get the connection properly
             * Get the properties before reading the service data -  make sure no operation is in progress
             * (e.g. a Regular Operation)
             */
            using (await _deviceScannerService.LockForCommand().ConfigureAwait(false))
            {
                // load properties from MUC for getting properties of service conditions
                // Takes about 1-2 seconds
                var properties = await device.LoadPropertiesAsync().ConfigureAwait(false);

                // Start from empty lists so the loops below see empty rather than null data if a
                // delayed read does not assign them.
                diagnosticsData = new List<IServiceData>();
                errors = new List<IServiceErrorData>();

                // ** Attention **
                // Important: to respect productname for correct display to the customer
                await DeviceOperation
                    .ExecuteDelayed(async () => diagnosticsData = await device.GetServiceDataAsync().ConfigureAwait(false))
                    .ConfigureAwait(false);

                // Service data and errors are read one after the other, each with its own delay,
                // and never concurrently under the same lock.
                await DeviceOperation
                    .ExecuteDelayed(async () => errors = await device.GetServiceErrorsAsync().ConfigureAwait(false))
                    .ConfigureAwait(false);

                diagnosticsDataSet.AddDeviceSettings(properties);

                // now create the data that will be shown in the views - service data items
                var diagnosticsDataServiceViewItems = new List<DiagnosticsServiceDataItemModel>();

                foreach (var sd in diagnosticsData)
                {
                    diagnosticsDataServiceViewItems.Add(new DiagnosticsServiceDataItemModel(sd));
                }

                diagnosticsDataSet.AddNewDiagnosticsDataSet(diagnosticsDataServiceViewItems);

                // now create the data that will be shown in the views - service errors
                var diagnosticsDataServiceErrorViewItems = new List<DiagnosticsServiceErrorDataItemModel>();

                foreach (var de in errors)
                {
                    diagnosticsDataServiceErrorViewItems.Add(new DiagnosticsServiceErrorDataItemModel(de));
                }

                diagnosticsDataSet.AddNewDiagnosticsDataSet(diagnosticsDataServiceErrorViewItems);

                var diagnosticsDataServiceIndicatorModels = new List<DiagnosticsDataServiceIndicatorModel>();

                // for indicator values calculate the thresholds
                try
                {
                    // read the service data needed to calculate the thresholds
                    var cycles = diagnosticsData.FirstOrDefault(s => s.ServiceType == SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.ServiceType.COMPLETE_DOOR_CYCLES_SINCE_MAINTENANCE).Value;
                    var opendays = diagnosticsData.FirstOrDefault(s => s.ServiceType == SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.ServiceType.OPERATING_HOURS_SINCE_MAINTENANCE).Value;

                    // read the maintenance menu group, the maintenance menu group controls the mode (i.e. cycles and/or days thresholds are valid)
                    uint maintenancemenu = (uint)properties[GetMaintenanceMenuGroupNumber(appliance)].FirstOrDefault();

                    // If the cycle or opening-day counter is missing, FirstOrDefault gives null
                    // and .Value throws. An unsupported product also throws, in
                    // GetMaintenanceMenuGroupNumber. Any of these leaves through the catch as
                    // IncompleteDeviceDataException, before the appliance is updated or persisted.
                    var cycleDurationThreshold = 0u;
                    var maintenanceDurationThreshold = 0u;
                    var servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceDisabled;

                    // SilentDrive2 and the other products share the mapping for groups 1 to 9 and
                    // differ only in the fallback. For SilentDrive2, 0 and unknown groups mean
                    // 2000 cycles and 360 days together. For the others they mean no indicator.
                    if (appliance.UserConfiguration.GetAccordingProductType() == SAL.BlueConnect.API.Devices.Info.Product.SILENTDRIVE_2)
                    {
                        // common settings for SilentDrive2
                        switch (maintenancemenu)
                        {
                            case 0:
                                cycleDurationThreshold = 2000;
                                maintenanceDurationThreshold = 360;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtTimeStampOrDoorCylcles;
                                break;
                            // Groups 1 to 7 set only a cycle threshold of 1000, 2000, 3000, 4000,
                            // 5000, 7500 or 10000 cycles. Groups 8 and 9 set only a period of 180
                            // or 360 days. For example, group 6 gives 7500 cycles and leaves the
                            // days at 0.
                            case 1:
                                cycleDurationThreshold = 1000;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles;
                                break;
                            case 2:
                                cycleDurationThreshold = 2000;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles;
                                break;
                            case 3:
                                cycleDurationThreshold = 3000;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles;
                                break;
                            case 4:
                                cycleDurationThreshold = 4000;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles;
                                break;
                            case 5:
                                cycleDurationThreshold = 5000;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles;
                                break;
                            case 6:
                                cycleDurationThreshold = 7500;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles;
                                break;
                            case 7:
                                cycleDurationThreshold = 10000;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles;
                                break;
                            case 8:
                                maintenanceDurationThreshold = 180;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtTimeStamp;
                                break;
                            case 9:
                                maintenanceDurationThreshold = 360;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtTimeStamp;
                                break;
                            default:
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtTimeStampOrDoorCylcles;
                                cycleDurationThreshold = 2000;
                                maintenanceDurationThreshold = 360;
                                break;
                        }
                    }
                    else
                    {
                        // These cases must stay in step with the SilentDrive2 table above for
                        // groups 1 to 9. Here 0 and any unknown group leave both thresholds at 0
                        // with type None.
                        switch (maintenancemenu)
                        {
                            case 0:
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceDisabled;
                                break;
                            case 1:
                                cycleDurationThreshold = 1000;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles;
                                break;
                            case 2:
                                cycleDurationThreshold = 2000;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles;
                                break;
                            case 3:
                                cycleDurationThreshold = 3000;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles;
                                break;
                            case 4:
                                cycleDurationThreshold = 4000;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles;
                                break;
                            case 5:
                                cycleDurationThreshold = 5000;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles;
                                break;
                            case 6:
                                cycleDurationThreshold = 7500;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles;
                                break;
                            case 7:
                                cycleDurationThreshold = 10000;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtDoorCycles;
                                break;
                            case 8:
                                maintenanceDurationThreshold = 180;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtTimeStamp;
                                break;
                            case 9:
                                maintenanceDurationThreshold = 360;
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceAtTimeStamp;
                                break;
                            default:
                                servicenotificationtype = DiagnosticsDataServiceIndicatorType.ServiceDisabled;
                                break;
                        }
                    }

                    // Both thresholds are always set on the condition. The type decides which of
                    // them counts.
                    var indicatorCondition =
                        new DiagnosticDataServiceIndicatorCondition()
                        {
                            ServiceAtDoorCyles = cycleDurationThreshold,
                            ServiceAtDays = maintenanceDurationThreshold,
                            DiagnosticsDataServiceIndicatorType = servicenotificationtype
                        };

                    diagnosticsDataServiceIndicatorModels.Add(new DiagnosticsDataServiceIndicatorModel(cycles, opendays, indicatorCondition));

                    // One indicator is built per refresh from the current cycle and opening-day
                    // counters.
                    diagnosticsDataSet.AddNewDiagnosticsDataSet(diagnosticsDataServiceIndicatorModels);
                }
                catch (Exception)
                {
                    //attention: that data are optional - needed to calculate the maintenance date - not available we don't get a reading for maintenance
                    throw new IncompleteDeviceDataException();
                }

                // Queries are independent of each other and can therefore be executed as many queries as desired.
                // Attention!! Different software versions report the data differently (uint/byte)
                diagnosticsDataSet.SoftwareVersionControlUnit = await GetSoftwareVersionControlUnit(device).ConfigureAwait(false);
                // The display version is read even for devices without a display. See the note in
                // GetSoftwareVersionDisplay.
                diagnosticsDataSet.SoftwareVersionDisplay = await GetSoftwareVersionDisplay(device).ConfigureAwait(false);

                // device config
                diagnosticsDataSet.EngineType = this.ResolveEngineType(device);
            }

            // requests are finished - save the current data to the appliance
            appliance.UserConfiguration.DiagnosticsDataSetModel = diagnosticsDataSet.GetDiagnosticsDataSetModel();

            // persist the updated appliance
            await _appliancesService.PersistKnownDeviceAsync(appliance).ConfigureAwait(false);

            // Returned only after the new data has been stored on the appliance and persisted.
            return diagnosticsDataSet;
        }

        /// <summary>
        /// Needs only the log query right besides the root key, fewer rights than the diagnostics
        /// refresh.
        /// </summary>
        public async Task<DeviceLog> RefreshDeviceLog(IAppliance appliance)
        {
            var device = _deviceScannerService.ConnectedDeviceById(appliance.DeviceId);
            device.EnsureNotEmpty();
            device.EnsureGrantedAction(DeviceAction.GET_LOG);

            EnsureHasRootKey(appliance.DeviceId);
            // Returned unchanged if the delayed read does not assign a log.
            DeviceLog deviceLogResult = new DeviceLog();

            /*
             * Attention: Is very important to get the connection properly
             * Get the properties before reading the service data -  make sure no operation is in progress
             * (e.g. a Regular Operation)
             */
            using (await _deviceScannerService.LockForCommand().ConfigureAwait(false))
            {
                // load properties from MUC for getting properties of service conditions
                // Takes about 1-2 seconds
                await device.LoadPropertiesAsync().ConfigureAwait(false);

                // Reading of device logs offers all currently saved diagnostic entries.
                // Take a break here because these actuations have a more complex cause of action.
                await DeviceOperation
                    .ExecuteDelayed(async () => { deviceLogResult = await device.ReadDeviceLog(); })
                    .ConfigureAwait(false);
            }

            return deviceLogResult;
        }

        /// <summary>
        /// Determines the AmplitudeLibrary ENUM equivalent to the given Sal Engine type
        /// </summary>
        /// <param name="device">The device from which to read the engine type.</param>
        private EngineType ResolveEngineType(IDevice device)
        {
            // Engines without a case, like an explicit NONE, map to EngineType.UNDEFINIERT. A new SAL
            // engine needs its own case here.
            switch (device.BluetoothService.ServiceState.Data.Service.ServiceProduct.DeviceEngine.DeviceEngine)
            {
                case SAL.BlueConnect.API.Devices.EngineType.Engine.NONE:
                    return EngineType.UNDEFINIERT;
                case SAL.BlueConnect.API.Devices.EngineType.Engine.WA_500:
                    return EngineType.WA500;
                case SAL.BlueConnect.API.Devices.EngineType.Engine.WA500_FU:
                    return EngineType.WA500_FU;
                case SAL.BlueConnect.API.Devices.EngineType.Engine.ITO_500_FU:
                    return EngineType.ITO500_FU;
                case SAL.BlueConnect.API.Devices.EngineType.Engine.STA_500_FU:
                    return EngineType.WA500_FU_STA;
                case SAL.BlueConnect.API.Devices.EngineType.Engine.DD_ENGINE:
                    return EngineType.DD;
                case SAL.BlueConnect.API.Devices.EngineType.Engine.DD_S6_ENGINE:
                    return EngineType.DDS6;
                case SAL.BlueConnect.API.Devices.EngineType.Engine.SUPRAMATIC_E:
                    return EngineType.SUPRAMATIC_E;
                case SAL.BlueConnect.API.Devices.EngineType.Engine.SUPRAMATIC_P:
                    return EngineType.SUPRAMATIC_P;
                case SAL.BlueConnect.API.Devices.EngineType.Engine.SUPRAMATIC_HT:
                    return EngineType.SUPRAMATIC_HT;
                case SAL.BlueConnect.API.Devices.EngineType.Engine.ROLLMATIC_2:
                    return EngineType.ROLLMATIC_INNEN_ROLLER;
                case SAL.BlueConnect.API.Devices.EngineType.Engine.DEFAULT:
                    return EngineType.UNDEFINIERT;
                case SAL.BlueConnect.API.Devices.EngineType.Engine.NONE_INDUSTRIE:
                    return EngineType.UNDEFINIERT;
                case SAL.BlueConnect.API.Devices.EngineType.Engine.NONE_WOHNUNGSBAU:
                    return EngineType.UNDEFINIERT;
                default:
                    return EngineType.UNDEFINIERT;
            }
        }

        /// <summary>
        /// Get the device menu group number on the basis of the TWIN
        /// </summary>
        /// <param name="appliance">The appliance for which to read the maintenance menu group number.</param>
        private byte GetMaintenanceMenuGroupNumber(IAppliance appliance)
        {
            //attention: very important to consider the TWIN for correct set the group number in the menu (and to apply correct presettings)
            var menuConcepts = MvvmCross.Mvx.IoCProvider.Resolve<DeviceSettingsManager>();
            // The menu concept is chosen from the stored control-unit version, product class and
            // product id, not from values read in this refresh.
            var deviceSetting = menuConcepts.GetMenuConceptForSoftwareVersion(appliance.SoftwareVersionControlUnit, appliance.ProductClass, appliance.ProductId);

            // ResidentialMachine, ResidentialConstruction and CommercialMachine all read
            // user-level group 89. SilentDrive2 reads group 28. Any other product throws
            // NotImplementedException, which the refresh turns into IncompleteDeviceDataException.
            switch (appliance.UserConfiguration.GetAccordingProductType())
            {
                case SAL.BlueConnect.API.Devices.Info.Product.SUPRAMATIC_4:
                case SAL.BlueConnect.API.Devices.Info.Product.SUPRAMATIC_4_2:
                case SAL.BlueConnect.API.Devices.Info.Product.ROLLMATIC_2:
                    return deviceSetting.MenuForMenuNumber(MaintenanceMenuNumberResidentialConstruction).MenuGroup;
                case SAL.BlueConnect.API.Devices.Info.Product.SILENTDRIVE_2:
                    return deviceSetting.MenuForMenuNumber(MaintenanceMenuNumberSilentDrive2).MenuGroup;
                default:
                    throw new NotImplementedException("No implementation of menuconcept for ProductClass: " + appliance.ProductClass);
            }
        }

        /// <summary>
        /// Ensures that the device has an authentication key for root access.
        /// </summary>
        private AuthenticationKey EnsureHasRootKey(Guid deviceId)
        {
            // Only the most permitted key is checked. If it is not a valid root key, no other key
            // of the device is tried.
            var rootKey = _deviceExplorer.KeyChain.MostPermittedKeyOfDevice(deviceId);

            if (rootKey is null)
            {
                throw new InvalidAuthenticationKeyException($"The user has no key to access device {deviceId}. Expected to have a root key to access device properties");
            }

            if (rootKey.Type != KeyType.ROOT_KEY)
            {
                throw new InvalidAuthenticationKeyException($"The most permitted key of device {deviceId} is no {nameof(KeyType.ROOT_KEY)} - which is expected to access device properties");
            }

            // A key of the right type still fails once it is outside its validity period.
            if (!rootKey.IsValidNow())
            {
                throw new InvalidAuthenticationKeyException($"The most permitted key of device {deviceId} is not valid - which is expected to access device properties");
            }

            return rootKey;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Clearing the field makes a second Dispose call do nothing.
            _applianceInProximityMessageSubscription?.Dispose();
            _applianceInProximityMessageSubscription = null;
        }

        /// <summary>
        /// Handles <see cref="ApplianceInProximityMessage"/> messages that are published when an appliance is detected as in proximity.
        /// </summary>
        /// <param name="message">The message naming the appliance in proximity.</param>
        private void OnApplianceInProximityMessage(ApplianceInProximityMessage message)
        {
            // Update the software version for no need to display that there is a new version to install
            GetSoftwareVersions(message.Appliance).InterceptFailures();
        }

        /// <summary>
        /// Returns without error when the device is not connected, the appliance is unknown or no
        /// valid root key exists. This suits the fire-and-forget call from the proximity handler.
        /// </summary>
        public async Task GetSoftwareVersions(IAppliance appliance)
        {
            var device = _deviceScannerService.ConnectedDeviceById(appliance.DeviceId);

            if (device == null)
            {
                return;
            }

            // get known appliance from service/db
            var knownAppliance = _appliancesService?.KnownApplianceForDevice(device);

            bool isUpdateNecessary = false;

            if (knownAppliance == null)
            {
                return;
            }

            try
            {
                EnsureHasRootKey(appliance.DeviceId);
            }
            catch (InvalidAuthenticationKeyException)
            {
                return;
            }

            // check the bleapp special case first!
            if (knownAppliance.UserConfiguration is HetsbtApplianceUserConfiguration && string.IsNullOrEmpty(knownAppliance.SoftwareVersionControlUnit))
            {
                // Hetsbt configurations need only the control-unit version, because they keep no
                // display version.
                isUpdateNecessary = true;
            }

            // check general rule
            if (!(knownAppliance.UserConfiguration is HetsbtApplianceUserConfiguration))
            {
                // Other configurations are refreshed when either version is missing.
                if (string.IsNullOrEmpty(knownAppliance.SoftwareVersionControlUnit) || string.IsNullOrEmpty(knownAppliance.SoftwareVersionDisplay))
                {
                    isUpdateNecessary = true;
                }
            }

            // Update the software version for no need to display that there is a new version to install
            if (isUpdateNecessary)
            {
                // The command lock is taken only when a read is actually needed.
                using (await _deviceScannerService.LockForCommand().ConfigureAwait(false))
                {
                    // Queries are independent of each other and can therefore be executed as many queries as desired.
                    // Attention!! Different software versions report the data differently (uint/byte)
                    if (knownAppliance.UserConfiguration is HetsbtApplianceUserConfiguration)
                    {
                        // special case for BleApp, because there is no softwareversion control unit
                        // we should use the default sw version (SAL:Version()) that is delivered by the device
                        knownAppliance.SoftwareVersionControlUnit = await GetSoftwareVersionDefault(device).ConfigureAwait(false);
                    }
                    else
                    {
                        // Both versions are overwritten, even if only one was missing.
                        knownAppliance.SoftwareVersionControlUnit = await GetSoftwareVersionControlUnit(device).ConfigureAwait(false);
                        knownAppliance.SoftwareVersionDisplay = await GetSoftwareVersionDisplay(device).ConfigureAwait(false);
                    }
                }

                // persist the versions in the appliance known now (a rename while they were read
                // replaced it), unless it was deleted meanwhile
                var currentAppliance = _appliancesService.KnownApplianceForDevice(device);
                if (currentAppliance != null)
                {
                    currentAppliance.SoftwareVersionControlUnit = knownAppliance.SoftwareVersionControlUnit;
                    currentAppliance.SoftwareVersionDisplay = knownAppliance.SoftwareVersionDisplay;
                    await _appliancesService.PersistKnownDeviceAsync(currentAppliance).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Returns an empty string if the delayed read does not assign a version.
        /// </summary>
        private async Task<string> GetSoftwareVersionControlUnit(IDevice device)
        {
            var softwareVersion = string.Empty;

            await DeviceOperation
                .ExecuteDelayed(async () =>
                {
                    // important: Gives the Softwareversion of the DF - see documentation or response in App.Core to find out version (string) from processor (uint)
                    softwareVersion = await device.GetSoftwareVersionAsync(SoftwareVersion.CONTROL_UNIT).ConfigureAwait(false);
                })
            .ConfigureAwait(false);

            return softwareVersion;
        }

        /// <summary>
        /// Used for Hetsbt configurations, which report the default version instead of a
        /// control-unit version.
        /// </summary>
        private async Task<string> GetSoftwareVersionDefault(IDevice device)
        {
            var softwareVersion = string.Empty;

            await DeviceOperation
                .ExecuteDelayed(async () =>
                {
                    // important: Gives the Softwareversion of the DF - see documentation or response in App.Core to find out version (string) from processor (uint)
                    softwareVersion = await device.GetSoftwareVersionAsync(SoftwareVersion.DEFAULT).ConfigureAwait(false);
                })
            .ConfigureAwait(false);

            return softwareVersion;
        }

        /// <summary>
        /// Returns an empty string if the delayed read does not assign a version.
        /// </summary>
        private async Task<string> GetSoftwareVersionDisplay(IDevice device)
        {
            var softwareVersion = string.Empty;

            await DeviceOperation
                .ExecuteDelayed(async () =>
                {
                    // important: Exception:is given if the device has no display! (eg. MPK device)
                    softwareVersion = await device.GetSoftwareVersionAsync(SoftwareVersion.DISPLAY).ConfigureAwait(false);
                })
            .ConfigureAwait(false);

            return softwareVersion;
        }
    }
}
