/*
 * Gathers app, appliance, channel, purchase and diagnostic data and sends it as events through an
 * Amplitude client, but only while the privacy policy is approved. The constructor registers two
 * record adapters, subscribes to messenger messages and starts InitAmplitudeApi, which opens an
 * EventDbHandler, creates the client and fills the shared _dataAnalysisRecord snapshot from the
 * adapters. The batch Collect methods read that snapshot and also need a NeedsAnalyticsUpdate flag
 * in persisted common data. A significant-data-change message sets the flag and rebuilds the
 * snapshot, and a fully successful CollectAllAnalyticsData clears it. Pause, resume, privacy and
 * login messages dispose, reopen or re-identify the client and its event store.
 */
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using AmplitudeLibrary;
using AmplitudeLibrary.Api;
using AmplitudeLibrary.Api.App;
using AmplitudeLibrary.Api.DiagnosticData;
using SAL.DynamicStorage;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.DiagnosticModels;
using Torvitec.App.Core.Menuconcept;
using Torvitec.App.Core.Messages;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.DataAnalysis.Data;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using AmplitudeSharp.Utils;
using Torvitec.App.Core.Services;
using System.Security.Cryptography;
using System.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Devices;
using SAL.BlueConnect.API.Devices.Info;
using System.IO;

namespace Torvitec.BleApp.Core.Services.Common
{
    /// <summary>
    /// Owns the Amplitude client, its event database handler and six messenger subscription tokens,
    /// all of which Dispose releases.
    /// </summary>
    public class DataAnalysisService : IDataAnalysisService, IDisposable
    {
        private readonly IMvxIoCProvider _iocProvider;
        /// <summary>
        /// Persisted common data list; only its first entry is read or rewritten, both for the
        /// installation id and for the NeedsAnalyticsUpdate flag.
        /// </summary>
        private readonly IDynamicStorageManager<PersistableCommonData> _commonDataStorageManager;
        private readonly IUserAuthenticationService _userAuthenticationService;
        /// <summary>
        /// Source of the per-device key flags and access level reported by CollectApplianceData.
        /// </summary>
        private readonly IKeyChainService _keyChainService;
        private readonly IMvxMessenger _messageBus;
        private readonly ILogger _logger;
        private readonly IApplicationConfiguration _applicationConfiguration;
        private readonly IPrivacyPolicyApprovalService _privacyPolicyApprovalService;
        /// <summary>
        /// Supplies EventDbStoragePath, the file location InitAmplitudeApi opens the event database
        /// at.
        /// </summary>
        private readonly IPathProvider _pathProvider;

        // Backing fields
        private EventDbHandler _eventDbHandler;
        /// <summary>
        /// Tokens returned by the messenger; holding them in fields keeps the subscriptions alive
        /// until Dispose releases them.
        /// </summary>
        private IDisposable _significantDataChangeMessage;
        private IDisposable _userAthenticationStatusMessage;
        private IDisposable _logoutFinishedStatusMessage;
        private IDisposable _privacyPolicyApprovalChangedMessage;
        private IDisposable _applicationPausedMessage;
        private IDisposable _applicationResumedMessage;
        /// <summary>
        /// Snapshot filled by the adapters; the batch Collect methods read
        /// AppUsage.ApplianceInformation and PurchaseItems from it, and it is replaced on each init
        /// and each significant data change.
        /// </summary>
        private DataAnalysisRecord _dataAnalysisRecord;
        /// <summary>
        /// Stays null until InitAmplitudeApi runs with approval; pause and StopSendingEvents
        /// dispose it without clearing the field.
        /// </summary>
        private Amplitude _amplitude;

        /// <summary>
        /// Blocks on the asynchronous approval check every time it is read; running it through
        /// Task.Run keeps the inner continuation off the caller's synchronization context while the
        /// caller waits on Result.
        /// </summary>
        public bool CollectingAnalyticsDataIsAllowed => Task.Run(async () => await _privacyPolicyApprovalService.IsPrivacyPolicyApproved().ConfigureAwait(false)).Result;
        /// <summary>
        /// Each read goes through GetAppInstallationId, so it touches storage and may create and
        /// persist a new Guid.
        /// </summary>
        public Guid AppInstallationId => Task.Run(async () => await GetAppInstallationId().ConfigureAwait(false)).Result;
        /// <summary>
        /// Recomputed on every read, so it follows the current login: a hashed login name, or null
        /// when no one is logged in.
        /// </summary>
        public string UserId => GetUserId();

        /// <summary>
        /// Maps the owner product to the reported product type. Both Supramatic 4 products report
        /// as SUPRAMATIC_4.
        /// </summary>
        public static ProductType ProductTypeForAppliance(IAppliance appliance)
        {
            // Both mappers switch on this value, so SUPRAMATIC_4_2 becomes SUPRAMATIC_4 in product
            // type and in device class alike.
            var ownerProduct = appliance.UserConfiguration.GetAccordingProductType();
            switch (ownerProduct)
            {
                case Product.WELTARIO_BLE:
                    return ProductType.WELTARIO_BLE;
                case Product.SUPRAMATIC_4:
                    return ProductType.SUPRAMATIC_4;
                case Product.SUPRAMATIC_4_2:
                    return ProductType.SUPRAMATIC_4;
                case Product.ROLLMATIC_2:
                    return ProductType.ROLLMATIC_2;
                case Product.SILENTDRIVE_2:
                    return ProductType.SILENTDRIVE_2;
                case Product.ST_560:
                    return ProductType.STEUERUNG_560;
                case Product.ST_545:
                    return ProductType.STEUERUNG_545;
                case Product.ST_560_DOCK_LEVELLER:
                // The dock leveller reaches this branch together with any unlisted product. Only the
                // dock leveller gets its own type; everything else here reports as WELTARIO_BLE.
                default:
                    if (ownerProduct == Product.ST_560_DOCK_LEVELLER)
                        return ProductType.LBS_560;
                    
                    return ProductType.WELTARIO_BLE;
            }
        }

        /// <summary>
        /// Maps the owner product to the reported device class. WELTARIO_BLE, the dock leveller and
        /// any unlisted product report UNDEFINIERT.
        /// </summary>
        public static DeviceClassType DeviceClassTypeForAppliance(IAppliance appliance)
        {
            // ST_545 maps to STEUERUNG_545 here and in ProductTypeForAppliance; the dock leveller
            // gets LBS_560 as product type but UNDEFINIERT as class.
            var ownerProduct = appliance.UserConfiguration.GetAccordingProductType();
            switch (ownerProduct)
            {
                case Product.SUPRAMATIC_4:
                    return DeviceClassType.SUPRAMATIC_4;
                case Product.SUPRAMATIC_4_2:
                    return DeviceClassType.SUPRAMATIC_4;
                case Product.ROLLMATIC_2:
                    return DeviceClassType.ROLLMATIC_2;

                case Product.SILENTDRIVE_2:
                    return DeviceClassType.SILENTDRIVE_2;
                case Product.ST_560:
                    return DeviceClassType.STEUERUNG_560;
                
                case Product.WELTARIO_BLE:
                    return DeviceClassType.UNDEFINIERT;
                case Product.ST_545:
                    return DeviceClassType.STEUERUNG_545;
                
                
                case Product.ST_560_DOCK_LEVELLER:
                    return DeviceClassType.UNDEFINIERT;
                default:
                    return DeviceClassType.UNDEFINIERT;
            }
        }

        /// <summary>
        /// Filled once by CreateAdapter; CollectAnalysisDataAsync calls the adapters in this list
        /// order on the same record.
        /// </summary>
        public IList<IDataAnalysisRecordAdapter> DataAnalysisAdapter { get; } = new List<IDataAnalysisRecordAdapter>();
        /// <summary>
        /// Reported to the dashboard as DashboardLibraryVersion in every ApplicationProperties
        /// built by CreateApplicationProperties.
        /// </summary>
        public const int Version = 1;

        /// <summary>
        /// Any null dependency makes a Guard throw before a field is set; after that, the adapters
        /// have to exist before the subscriptions and the initial InitAmplitudeApi call can reach
        /// CollectAnalysisDataAsync.
        /// </summary>
        public DataAnalysisService(ILogger logger, IMvxIoCProvider iocProvider, IDynamicStorageManager<PersistableCommonData> commonDataStorageManager,
            IMvxMessenger messageBus, IApplicationConfiguration applicationConfiguration,
            IUserAuthenticationService userAuthenticationService, IKeyChainService keyChainService, IPrivacyPolicyApprovalService privacyPolicyApprovalService, IPathProvider pathProvider)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(commonDataStorageManager, nameof(commonDataStorageManager));
            Guard.NotNull(messageBus, nameof(messageBus));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
            Guard.NotNull(userAuthenticationService, nameof(userAuthenticationService));
            Guard.NotNull(keyChainService, nameof(keyChainService));
            Guard.NotNull(privacyPolicyApprovalService, nameof(privacyPolicyApprovalService));
            Guard.NotNull(pathProvider, nameof(pathProvider));

            _iocProvider = iocProvider;
            _commonDataStorageManager = commonDataStorageManager;
            _messageBus = messageBus;
            _logger = logger;
            _applicationConfiguration = applicationConfiguration;
            _userAuthenticationService = userAuthenticationService;
            _keyChainService = keyChainService;
            _privacyPolicyApprovalService = privacyPolicyApprovalService;
            _pathProvider = pathProvider;

            // Must precede InitAmplitudeApi and the significant-data-change handler, because both
            // iterate DataAnalysisAdapter to build the snapshot.
            CreateAdapter(_iocProvider);

            _significantDataChangeMessage =
                _messageBus.Subscribe<SignificantDataChangeMessage>(OnSignificantDataChanged);
            _userAthenticationStatusMessage =
                _messageBus.Subscribe<AuthenticationStatusMessage>(OnAuthenticationStatusChanged);
            _logoutFinishedStatusMessage =
                _messageBus.Subscribe<LogoutFinishedMessage>(OnLogoutFinished);
            _privacyPolicyApprovalChangedMessage =
                _messageBus.Subscribe<PrivacyPolicyApprovalChangedMessage>(OnPrivacyPolicyApprovalChanged);
            _applicationPausedMessage =
                messageBus.Subscribe<ApplicationPausedMessage>(OnApplicationPaused);
            _applicationResumedMessage =
                messageBus.Subscribe<ApplicationResumedMessage>(OnApplicationResumed);

            // Not awaited, so the constructor returns before the client and snapshot exist; its
            // failures go to InterceptFailures.
            InitAmplitudeApi().InterceptFailures();
        }

        /// <summary>
        /// Runs the same initialization as the constructor, and it does so only if the approval
        /// service already reports approval; each run opens a new EventDbHandler and initializes a
        /// new client.
        /// </summary>
        public async Task SetAllowCollectingAnalyticsDataAsync()
        {
            await InitAmplitudeApi().ConfigureAwait(false);
        }

        public Task DenyCollectingAnalyticsDataAsync()
        {
            // Passes null instead of the event database handler and leaves both fields assigned,
            // unlike StopSendingEvents, which passes and disposes the handler.
            _amplitude?.Dispose(null);
            return Task.CompletedTask;
        }

        /// <summary>
        /// For each appliance that has a DiagnosticsDataSetModel, three sends start at once: the
        /// diagnostic summary, the device settings and the error list. Two such appliances give six
        /// tasks, all awaited together. Appliances without a dataset add nothing, so an empty task
        /// list yields an empty result array and the method returns true.
        /// </summary>
        public async Task<bool> CollectDiagnosticData()
        {
            if (await CollectingDataIsAllowedAndNeedsUpdate())
            {
                List<Task<bool>> tasksList = new List<Task<bool>>();
                var tmpData = _dataAnalysisRecord.AppUsage.ApplianceInformation;
                foreach (var applianceData in tmpData)
                {
                    var commonProperties = GetCommonOperatorProperties(applianceData.Appliance);
                    var diagnosticData = applianceData.Appliance.UserConfiguration.DiagnosticsDataSetModel;
                    if (diagnosticData != null)
                    {
                        var operatorDiagnosticDataEventTask =
                            CreateOperatorDiagnosticDataEvent(commonProperties, diagnosticData,
                                applianceData.Appliance);
                        var operatorSettingsTask =
                            CreateOperatorSettingsTask(commonProperties, diagnosticData, applianceData.Appliance);
                        var operatorErrorEventsTask =
                            CreateOperatorErrorEventTask(commonProperties, diagnosticData, applianceData.Appliance);
                        tasksList.Add(operatorDiagnosticDataEventTask);
                        tasksList.Add(operatorSettingsTask);
                        tasksList.Add(operatorErrorEventsTask);
                    }
                }

                var results = await Task.WhenAll(tasksList.ToArray()).ConfigureAwait(false);
                // True only when no send returned false; one failed settings lookup out of six
                // tasks makes the whole result false.
                return results.Contains(false) ? false : true;
            }

            return false;
        }
        
        /// <summary>
        /// Builds one entry per appliance in the snapshot and sends them all in a single batch
        /// call, so one result covers every appliance.
        /// </summary>
        public async Task<bool> CollectApplianceData()
        {
            if (await CollectingDataIsAllowedAndNeedsUpdate())
            {
                List<ApplianceEventProperties> appliances = new List<ApplianceEventProperties>();

                var tmpData = _dataAnalysisRecord.AppUsage.ApplianceInformation;

                foreach (var t in tmpData)
                {
                    var operatorProperties = GetCommonOperatorProperties(t.Appliance);

                    // Key flags come from the key chain, not the snapshot; AccessLevel is sent as
                    // the enum name of UserAccessLevel.
                    var keys = _keyChainService.KeysForDevice(t.Appliance);

                    ApplianceEventProperties operatorProps = new ApplianceEventProperties()
                    {
                        DeviceClass = operatorProperties.DeviceClass,
                        DeviceClassType = operatorProperties.DeviceClassType,
                        SerialNumber = operatorProperties.SerialNumber,
                        Type = operatorProperties.Type,
                        HasAdminKey = keys.HasPrimaryRootKey,
                        HasSecondAdminKey = keys.HasSecondaryRootKey,
                        HasRootAccessKey = keys.HasRootAccess,
                        AccessLevel = keys.UserAccessLevel.ToString()
                    };
                    appliances.Add(operatorProps);
                }

                return await _amplitude.SendTeachedAppAppliancesAsync(appliances).ConfigureAwait(false);
            }

            return false;
        }

        /// <summary>
        /// Flattens every channel of every appliance into one list, so appliances with three and
        /// one channels send four entries, each repeating its appliance's identity fields.
        /// </summary>
        public async Task<bool> CollectTeachedChannels()
        {
            if (await CollectingDataIsAllowedAndNeedsUpdate())
            {
                List<TeachedChannelEventProperties> channels = new List<TeachedChannelEventProperties>();

                var tmpData = _dataAnalysisRecord.AppUsage.ApplianceInformation;

                foreach (var t in tmpData)
                {
                    var applStaticData = GetCommonOperatorProperties(t.Appliance);

                    foreach (var chl in t.Appliance.Channels)
                    {
                        TeachedChannelEventProperties operatorProps = new TeachedChannelEventProperties()
                        {
                            DeviceClass = applStaticData.DeviceClass,
                            DeviceClassType = applStaticData.DeviceClassType,
                            SerialNumber = applStaticData.SerialNumber,
                            Type = applStaticData.Type,
                            Category = chl.Category.ToString(),
                            Channel = chl.ReadableChannelAction,
                            Priority = chl.ReadablePriority,
                            IsEnabled = chl.IsEnabled
                        };
                        channels.Add(operatorProps);
                    }
                }

                return await _amplitude.SendTeachedChannelAsync(channels).ConfigureAwait(false);
            }

            return false;
        }

        /// <summary>
        /// Checks approval only, not the NeedsAnalyticsUpdate flag, so every screen visit is sent
        /// while collection is allowed.
        /// </summary>
        public async Task<bool> CollectScreenVisit(string screen)
        {
            if (CollectingAnalyticsDataIsAllowed)
            {
                var operatorProps = new ScreenVisitsEventProperties(screen);
                return await _amplitude.SendScreenVisitsAsync(operatorProps).ConfigureAwait(false);
            }

            return await Task.FromResult(false);
        }

        /// <summary>
        /// Null appliance or channel returns false before the approval check; execution time is
        /// converted to UTC before ToUnixEpoch, and a DateTime of Kind Unspecified is treated as
        /// local by ToUniversalTime.
        /// </summary>
        public async Task<bool> CollectExecutedChannel(IAppliance executedAppliance, IChannel executedChannel,
            ChannelExecutionSource channelExecutionSource, DateTime executionTime)
        {
            if (executedAppliance == null || executedChannel == null)
                return false;
            
            if (CollectingAnalyticsDataIsAllowed)
            {
                var applStaticData = GetCommonOperatorProperties(executedAppliance);

                var operatorProps = new ExecutedChannelEventProperties()
                {
                    DeviceClass = applStaticData.DeviceClass,
                    DeviceClassType = applStaticData.DeviceClassType,
                    SerialNumber = applStaticData.SerialNumber,
                    Type = applStaticData.Type,
                    Category = executedChannel.Category.ToString(),
                    Channel = executedChannel.ReadableChannelAction,
                    Priority = executedChannel.ReadablePriority,
                    ExecutionSource = channelExecutionSource.ToString(),
                    ExecutionTime = executionTime.ToUniversalTime().ToUnixEpoch()
                };

                return await _amplitude.SendExecutedChannelAsync(operatorProps).ConfigureAwait(false);
            }

            return false;
        }

        /// <summary>
        /// Sends every purchase item of the snapshot in one batch; LocalTransactionDate goes to
        /// ToUnixEpoch as stored, without a UTC conversion.
        /// </summary>
        public async Task<bool> CollectPurchaseData()
        {
            if (await CollectingDataIsAllowedAndNeedsUpdate())
            {
                List<PurchaseItemsEventProperties> purchaseItems = new List<PurchaseItemsEventProperties>();
                var tmpData = _dataAnalysisRecord.PurchaseItems;
                foreach (var purchaseItem in tmpData)
                {
                    var purchaseItemsEventProps = new PurchaseItemsEventProperties()
                    {
                        ProductSkuId = purchaseItem.ProductSkuId,
                        PurchaseState = purchaseItem.State.ToString(),
                        TransactionDate = purchaseItem.LocalTransactionDate.ToUnixEpoch(),
                        Platform = purchaseItem.Platform
                    };
                    purchaseItems.Add(purchaseItemsEventProps);
                }

                return await _amplitude.SendPurchasedItemAsync(purchaseItems).ConfigureAwait(false);
            }

            return false;
        }

        /// <summary>
        /// Only whether a login name exists is sent as a boolean; the name itself appears only as
        /// the hashed UserId in application properties.
        /// </summary>
        public async Task<bool> CollectCommonAppData()
        {
            if (await CollectingDataIsAllowedAndNeedsUpdate())
            {
                CommonAppInfoEventProperties appInfos = new CommonAppInfoEventProperties()
                {
                    Login = !string.IsNullOrEmpty(await _userAuthenticationService.LoginName().ConfigureAwait(false))
                };

                return await _amplitude.SendCommonAppInfosAsync(appInfos).ConfigureAwait(false);
            }

            return false;
        }

        /// <summary>
        /// Runs the five batch collectors at once after one flag check, and each collector repeats
        /// that check itself. Only when all five return true is NeedsAnalyticsUpdate saved as
        /// false. Otherwise the flag stays set, so the next call sends everything again. A device
        /// with no diagnostic datasets still counts as success.
        /// </summary>
        public async Task<bool> CollectAllAnalyticsData()
        {
            if (await CollectingDataIsAllowedAndNeedsUpdate())
            {
                var tasks = await Task.WhenAll(new List<Task<bool>>
                {
                    CollectDiagnosticData(),
                    CollectApplianceData(),
                    CollectTeachedChannels(),
                    CollectPurchaseData(),
                    CollectCommonAppData(),
                }.ToArray()).ConfigureAwait(false);

                if (!tasks.Contains(false))
                {
                    await SaveCommonDataForAnalyticDataUpdatesAsync(false);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The client is disposed with the handler before the handler itself, and the subscription
        /// tokens follow. An exception in any step skips the remaining steps and is only logged at
        /// debug level.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _amplitude?.Dispose(_eventDbHandler);
                _amplitude = null;
                _eventDbHandler?.Dispose();
                _eventDbHandler = null;


                _logoutFinishedStatusMessage?.Dispose();
                _logoutFinishedStatusMessage = null;
                _significantDataChangeMessage?.Dispose();
                _significantDataChangeMessage = null;
                _userAthenticationStatusMessage?.Dispose();
                _userAthenticationStatusMessage = null;
                _privacyPolicyApprovalChangedMessage?.Dispose();
                _privacyPolicyApprovalChangedMessage = null;
                _applicationPausedMessage?.Dispose();
                _applicationPausedMessage = null;
                _applicationResumedMessage?.Dispose();
                _applicationResumedMessage = null;
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex.Message);
            }
        }

        #region Event Handler

        /// <summary>
        /// Marks the persisted flag without awaiting it, then blocks until a new snapshot is built,
        /// so the save and the rebuild overlap; without approval the new snapshot is an empty
        /// record.
        /// </summary>
        private void OnSignificantDataChanged(SignificantDataChangeMessage obj)
        {
            SaveCommonDataForAnalyticDataUpdatesAsync().InterceptFailures();
            _dataAnalysisRecord = Task.Run(async () => await CollectAnalysisDataAsync().ConfigureAwait(false)).Result;
        }

        /// <summary>
        /// Writes NeedsAnalyticsUpdate into the first common data entry, defaulting to true. When
        /// storage returns null, a fresh entry is written here, the null-conditional lookup below
        /// finds no entry and writes another, and the final SetAsync writes a third time. With an
        /// existing entry it is read back, changed and written once. Exceptions are logged at debug
        /// level and swallowed.
        /// </summary>
        private async Task SaveCommonDataForAnalyticDataUpdatesAsync(bool needsAnalyticsUpdate = true)
        {
            try
            {
                var persistableCommonDataEntries = await _commonDataStorageManager.GetAsync().ConfigureAwait(false);
                if (persistableCommonDataEntries == null)
                {
                    CommonData commonData1 = new CommonData() {NeedsAnalyticsUpdate = needsAnalyticsUpdate};
                    await _commonDataStorageManager
                        .SetAsync(PersistableCommonData.ForInstance(commonData1)).ConfigureAwait(false);
                }

                var firstCommonDataEntry = persistableCommonDataEntries?.FirstOrDefault();
                CommonData commonData = firstCommonDataEntry?.ToInstance();
                if (firstCommonDataEntry == null)
                {
                    commonData = new CommonData() {NeedsAnalyticsUpdate = needsAnalyticsUpdate};
                    await _commonDataStorageManager
                        .SetAsync(PersistableCommonData.ForInstance(commonData)).ConfigureAwait(false);
                }

                commonData.NeedsAnalyticsUpdate = needsAnalyticsUpdate;
                await _commonDataStorageManager
                    .SetAsync(PersistableCommonData.ForInstance(commonData)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex.Message);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// IoCConstruct builds each adapter and resolves its constructor dependencies from the
        /// container.
        /// </summary>
        private void CreateAdapter(IMvxIoCProvider iocProvider)
        {
            DataAnalysisAdapter.Add(iocProvider.IoCConstruct<AppUsageAnalysisRecordAdapter>());
            DataAnalysisAdapter.Add(iocProvider.IoCConstruct<PurchaseItemDataAnalysisRecordAdapter>());
        }

        /// <summary>
        /// Without approval an empty record is returned and no adapter runs; otherwise the adapters
        /// fill the same record one after another, each called with null as its second argument.
        /// </summary>
        private async Task<DataAnalysisRecord> CollectAnalysisDataAsync()
        {
            DataAnalysisRecord record = new DataAnalysisRecord();
            if (!CollectingAnalyticsDataIsAllowed)
                return record;

            foreach (var adapter in DataAnalysisAdapter)
            {
                await adapter.SaveDataIntoRecordAsync(record, null).ConfigureAwait(false);
            }

            return record;
        }

        /// <summary>
        /// Does nothing without approval. Otherwise it opens the event database before
        /// Amplitude.Initialize receives it, and takes the snapshot after the client exists.
        /// </summary>
        private async Task InitAmplitudeApi()
        {
            if (CollectingAnalyticsDataIsAllowed)
            {
                _eventDbHandler = new EventDbHandler();
                _eventDbHandler.OpenDb(_pathProvider.EventDbStoragePath);
                var applicationProperties = CreateApplicationProperties();
                _amplitude = Amplitude.Initialize(_applicationConfiguration.DashboardApiKey,
                    _applicationConfiguration.DashboardApiEndpoint,
                    applicationProperties, _eventDbHandler);

                _dataAnalysisRecord = await CollectAnalysisDataAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Each call reads AppInstallationId, which may persist a new Guid, and UserId, which
        /// blocks on the login lookup; device details come from IEssentialsDeviceInfoService
        /// resolved on every call.
        /// </summary>
        private ApplicationProperties CreateApplicationProperties()
        {
            var deviceInfo = _iocProvider.Resolve<IEssentialsDeviceInfoService>();
            return new ApplicationProperties()
            {
                DeviceId = AppInstallationId.ToString(),
                Language = deviceInfo.Language,
                Manufacturer = deviceInfo.Manufacturer,
                OS = deviceInfo.Platform.ToString(),
                OsVersion = deviceInfo.DeviceVersionString,
                AppVersion = deviceInfo.AppVersionString,
                Model = deviceInfo.Model,
                Platform = deviceInfo.Idiom.ToString(),
                UserId = UserId,
                AppIdentifier = deviceInfo.AppName,
                AppPackage = deviceInfo.AppPackageName,
                DashboardLibraryVersion = Version
            };
        }

        /// <summary>
        /// Rebuilds the properties so the client is re-identified with the UserId of the current
        /// login state; nothing is sent if the client was never created.
        /// </summary>
        private void OnLogoutFinished(LogoutFinishedMessage message)
        {
            var applicationProperties = CreateApplicationProperties();
            _amplitude?.IdentifyUser(applicationProperties).InterceptFailures();
        }

        /// <summary>
        /// Only logins re-identify here; logouts are handled by OnLogoutFinished.
        /// </summary>
        private void OnAuthenticationStatusChanged(AuthenticationStatusMessage message)
        {
            if (message.IsLoggedIn)
            {
                var applicationProperties = CreateApplicationProperties();
                _amplitude?.IdentifyUser(applicationProperties).InterceptFailures();
            }
        }

        /// <summary>
        /// On approval the client is rebuilt only when the handler is missing or closed, so an open
        /// event database is not opened a second time; on denial sending stops.
        /// </summary>
        private void OnPrivacyPolicyApprovalChanged(PrivacyPolicyApprovalChangedMessage message)
        {
            if (message.CollectingDataIsAllowed)
            {
                // Reinitialize Amplitude Event Tracking if the sending of Events was stopped
                if (_eventDbHandler == null || !_eventDbHandler.IsOpen)
                {
                    InitAmplitudeApi().InterceptFailures();
                }
            }
            else
            {
                // Stop Amplitude Event Tracking if not allowed
                StopSendingEvents();
            }
        }

        /// <summary>
        /// Leaves both fields assigned, so OnApplicationResumed relies on IsOpen reporting false
        /// after this Dispose to trigger reinitialization.
        /// </summary>
        private void OnApplicationPaused(ApplicationPausedMessage message)
        {
            _amplitude?.Dispose(_eventDbHandler);
            _eventDbHandler?.Dispose();
        }
        
        private void OnApplicationResumed(ApplicationResumedMessage obj)
        {
            // Reinitialize Amplitude Event Tracking, if the EventDbHandler got disposed (e.g. resume from background)
            if (_eventDbHandler == null || !_eventDbHandler.IsOpen)
            {
                InitAmplitudeApi().InterceptFailures();
            }
        }

        /// <summary>
        /// Same teardown as pausing; the fields keep their disposed instances, so a later approval
        /// goes through the null-or-IsOpen check in OnPrivacyPolicyApprovalChanged.
        /// </summary>
        private void StopSendingEvents()
        {
            _amplitude?.Dispose(_eventDbHandler);
            _eventDbHandler?.Dispose();
        }

        /// <summary>
        /// Lowercases the login name before hashing, so "Anna" and "ANNA" give the same id; a null
        /// or empty login name yields a null UserId.
        /// </summary>
        private string GetUserId()
        {
            var loginName = Task.Run(async () => await _userAuthenticationService.LoginName().ConfigureAwait(false))
                .Result;
            string userId = null;
            if (!string.IsNullOrEmpty(loginName))
            {
                userId = HashLogin(loginName.ToLower());
            }

            return userId;
        }

        /// <summary>
        /// Uses the first stored entry. A null result, an empty list or a stored Guid.Empty each
        /// lead to a new Guid being created, persisted and returned; otherwise the stored id is
        /// returned unchanged.
        /// </summary>
        private async Task<Guid> GetAppInstallationId()
        {
            var persistableCommonDataEntries = await _commonDataStorageManager.GetAsync().ConfigureAwait(false);
            if (persistableCommonDataEntries == null)
            {
                var commonData1 = new CommonData();
                commonData1.AppInstallationId = Guid.NewGuid();
                await _commonDataStorageManager
                    .SetAsync(PersistableCommonData.ForInstance(commonData1)).ConfigureAwait(false);

                return commonData1.AppInstallationId;
            }

            var firstCommonDataEntry = persistableCommonDataEntries.FirstOrDefault();
            if (firstCommonDataEntry == null)
            {
                var commonData = new CommonData();
                commonData.AppInstallationId = Guid.NewGuid();
                await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonData))
                    .ConfigureAwait(false);

                return commonData.AppInstallationId;
            }

            var commonData2 = firstCommonDataEntry.ToInstance();
            if (commonData2.AppInstallationId == Guid.Empty)
            {
                commonData2.AppInstallationId = Guid.NewGuid();
                await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonData2))
                    .ConfigureAwait(false);
            }

            return commonData2.AppInstallationId;
        }

        /// <summary>
        /// The MD5 digest is 16 bytes; BitConverter.ToString renders them as uppercase hex pairs
        /// joined by dashes, 47 characters, and removing the dashes leaves a 32-character string.
        /// </summary>
        private string HashLogin(string password)
        {
            return BitConverter
                .ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(password)))
                .Replace("-", String.Empty);
        }

        /// <summary>
        /// Reads the flag from the first stored entry; a null store, an empty list or any exception
        /// gives false, and exceptions are logged as errors.
        /// </summary>
        private async Task<bool> NeedsAnalyticsUpdate()
        {
            try
            {
                var persistableCommonDataEntries = await _commonDataStorageManager.GetAsync().ConfigureAwait(false);
                if (persistableCommonDataEntries == null)
                    return false;

                return persistableCommonDataEntries.FirstOrDefault()?.ToInstance().NeedsAnalyticsUpdate ?? false;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                return false;
            }
        }
        
        /// <summary>
        /// Approval is checked first, so storage is read only while collection is allowed.
        /// </summary>
        private async Task<bool> CollectingDataIsAllowedAndNeedsUpdate()
        {
            var canCollect = CollectingAnalyticsDataIsAllowed;
            if (canCollect)
                return await NeedsAnalyticsUpdate();

            return false;
        }

        #region Sending Diagnostics Data

        /// <summary>
        /// Keeps only items whose DiagnosticsDataType is LearningTrip, then takes the first force
        /// trip and the first position trip; a missing trip leaves its door cycle and timestamp
        /// fields at their default values.
        /// </summary>
        private Task<bool> CreateOperatorDiagnosticDataEvent(IOperatorEventProperties operatorProperties,
            DiagnosticsDataSetModel diagnosticsDataSet, IAppliance appliance)
        {
            var learingTrips = diagnosticsDataSet.LastLearningTrips.FindAll(obj =>
                obj.DiagnosticsDataType == DiagnosticsDataType.LearningTrip);

            var learningForceTrip = learingTrips
                    .FirstOrDefault(obj => (obj as DiagnosticsLearningTripItemModel).LearningTrip == LearningTripType.Force) as
                DiagnosticsLearningTripItemModel;
            var learningPositionTrip = learingTrips
                    .FirstOrDefault(obj => (obj as DiagnosticsLearningTripItemModel).LearningTrip == LearningTripType.Position) as
                DiagnosticsLearningTripItemModel;

            OperatorDiagnosticsDataEventProperties diagnosticsDataProperty =
                new OperatorDiagnosticsDataEventProperties()
                {
                    DeviceClass = operatorProperties.DeviceClass,
                    DeviceClassType = operatorProperties.DeviceClassType,
                    SerialNumber = operatorProperties.SerialNumber,
                    Type = operatorProperties.Type,
                    SoftwareVersionControlUnit = appliance.SoftwareVersionControlUnit,
                    SoftwareVersionDisplay = appliance.SoftwareVersionDisplay,

                    Comissioning = diagnosticsDataSet.Comissioning,
                    CompleteDoorCycles = diagnosticsDataSet.CompleteDoorCycles,
                    CompleteDoorCyclesSinceMaintenance = diagnosticsDataSet.CompleteDoorCyclesSinceMaintenance,
                    CounterDriveInstructions = diagnosticsDataSet.CounterDriveInstructions,
                    CounterReverseDrives = diagnosticsDataSet.CounterReverseDrives,
                    DoorCyclesTotal = diagnosticsDataSet.DoorCyclesTotal,
                    EngineRuntime = diagnosticsDataSet.EngineRuntime,
                    EngineRuntimeSinceMaintenance = diagnosticsDataSet.EngineRuntimeSinceMaintenance,
                    FactoryResetCounter = diagnosticsDataSet.FactoryResetCounter,
                    FactoryResetTimeStamp = diagnosticsDataSet.FactoryResetTimeStamp,
                    IncompleteDoorCycles = diagnosticsDataSet.IncompleteDoorCycles,
                    InCompleteDoorCyclesSinceMaintenance = diagnosticsDataSet.IncompleteDoorCyclesSinceMaintenance,
                    InitialStartupTimeStamp = diagnosticsDataSet.InitialStartupTimeStamp,
                    LastFactoryReset = diagnosticsDataSet.LastFactoryReset,
                    MaintenanceCounter = diagnosticsDataSet.MaintenanceCounter,
                    OperatingHours = diagnosticsDataSet.OperatingHours,
                    OperatingHoursSinceMaintenance = diagnosticsDataSet.OperatingHoursSinceMaintenance,
                    PowerOnCounter = diagnosticsDataSet.PowerOnCounter,
                    ReLearningTripForceDoorCycyles = learningForceTrip == null ? default : learningForceTrip.DoorcyclesAtLearningTrip,
                    ReLearningTripForceTimeStamp = learningForceTrip == null ? default : learningForceTrip.TimeStampAtLearningTrip,
                    ReLearningTripPositionDoorCycyles = learningPositionTrip == null ? default : learningPositionTrip.DoorcyclesAtLearningTrip,
                    ReLearningTripPositionTimeStamp = learningPositionTrip == null ? default : learningPositionTrip.TimeStampAtLearningTrip,
                    EngineType = diagnosticsDataSet.EngineType
                };
            // The method is not async, so an exception while building the properties reaches
            // CollectDiagnosticData directly instead of through the returned task.
            return _amplitude.SendOperatorDiagnosticDataEventAsync(diagnosticsDataProperty);
        }

        /// <summary>
        /// Resolves device settings from the dataset's DeviceProperties for this software version,
        /// product class, product id and serial number, then sends them as a JSON string. Any
        /// exception is logged at debug level and turns into a completed false, which makes
        /// CollectDiagnosticData return false.
        /// </summary>
        private Task<bool> CreateOperatorSettingsTask(IOperatorEventProperties operatorProperties,
            DiagnosticsDataSetModel diagnosticsDataSet, IAppliance appliance)
        {
            try
            {
                var deviceSettingsService = new DeviceSettingsManager();
                var deviceSettings = deviceSettingsService.GetDeviceSettingsForSoftwareVersion(
                    diagnosticsDataSet.DeviceProperties, appliance.SoftwareVersionControlUnit, appliance.ProductClass,
                    appliance.ProductId, operatorProperties.SerialNumber);
                var model = deviceSettings.CurrentDeviceSettingsAsJsonString();

                var deviceSettingsProperties =
                    new OperatorEventSettings(model)
                    {
                        DeviceClass = operatorProperties.DeviceClass,
                        DeviceClassType = operatorProperties.DeviceClassType,
                        SerialNumber = operatorProperties.SerialNumber,
                        Type = operatorProperties.Type,
                        SoftwareVersionControlUnit = appliance.SoftwareVersionControlUnit,
                        SoftwareVersionDisplay = appliance.SoftwareVersionDisplay,
                        EngineType = diagnosticsDataSet.EngineType
                    };
                return _amplitude.SendOperatorSettingsAsync(deviceSettingsProperties);
            }
            catch (Exception e)
            {
                _logger.LogDebug(
                    $"Failed to create Device Settings for Appliance: {appliance} with Error {e.Message}");
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Sends one batch per appliance even when Errors is empty; the foreach casts each element
        /// to DiagnosticsServiceErrorDataItemModel, and a null MainText is sent as an empty string.
        /// </summary>
        private async Task<bool> CreateOperatorErrorEventTask(IOperatorEventProperties operatorProperties,
            DiagnosticsDataSetModel diagnosticsDataSet, IAppliance appliance)
        {
            List<OperatorErrorEventProperties> errorEvents = new List<OperatorErrorEventProperties>();
            foreach (DiagnosticsServiceErrorDataItemModel error in diagnosticsDataSet.Errors)
            {
                var errorEvent = new OperatorErrorEventProperties()
                {
                    DeviceClass = operatorProperties.DeviceClass,
                    DeviceClassType = operatorProperties.DeviceClassType,
                    SerialNumber = operatorProperties.SerialNumber,
                    Type = operatorProperties.Type,
                    SoftwareVersionControlUnit = appliance.SoftwareVersionControlUnit,
                    SoftwareVersionDisplay = appliance.SoftwareVersionDisplay,
                    ErrorDescription = error.MainText ?? "",
                    TimeStamp = error.TimeStamp,
                    MainError = error.MainErrorGroup,
                    SubError = error.SubErrorGroup,
                    EngineType = diagnosticsDataSet.EngineType
                };
                errorEvents.Add(errorEvent);
            }

            return await _amplitude.SendOperatorErrorEventsAsync(errorEvents).ConfigureAwait(false);
        }

        /// <summary>
        /// A null appliance returns null; otherwise the device id string and the two static
        /// mappings set the identity fields that every event copies.
        /// </summary>
        private IOperatorEventProperties GetCommonOperatorProperties(IAppliance appliance)
        {
            if (appliance == null)
                return null;

            return new OperatorProperties(appliance.DeviceId.ToString(),
                ProductTypeForAppliance(appliance),
                appliance.ProductClass,
                appliance.ProductId, DeviceClassTypeForAppliance(appliance));
        }

        #endregion

        #endregion
    }
}
