/*
 * Runs one external command against a Bluetooth device as the shared context of a state machine:
 * states call Trigger with one of the string constants, and listeners on OnTrigger receive it.
 * StartScanning builds a DeviceExplorer, and when the device matching DeviceId appears, it stores
 * it in Device and fires the found trigger. OnChannelExecuted and OnErrorOccured record
 * ExternalCommandResult before firing the success or cancel trigger, so FinalState can report it
 * through externalCommandStateMachineBase. InitializeAmplitude separately records the executed
 * channel, either through an already registered analysis service or through a one-off Amplitude
 * session that sends a single event and is then disposed. DeviceId and DeviceAction must be set
 * before scanning or tracking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AmplitudeLibrary;
using AmplitudeLibrary.Api;
using AmplitudeLibrary.Api.App;
using AmplitudeSharp.Utils;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.DataAnalysis.Data;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Services.Common;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Maui.Devices;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.DynamicStorage;
using SQLitePCL;
using UTIL.Logging;
using UTIL.StateReportHandling;

namespace Torvitec.BleApp.Core.ExternalCommandStatemachine
{
    /// <summary>
    /// Kartenzustand zum ausführen von externen Befehlen
    /// </summary>
    public class ExternalCommandContextBase : IDisposable
    {
        /// <summary>
        /// Result that FinalState passes to NotifyFinished; OnChannelExecuted, OnErrorOccured,
        /// ErrorState and ReScanningState set it before firing the trigger that leads toward
        /// FinalState.
        /// </summary>
        public ExternalCommandResult ExternalCommandResult;
        /// <summary>
        /// FinalState calls NotifyFinished on this, so it must be assigned before the flow can
        /// reach FinalState.
        /// </summary>
        public ExternalCommandStateMachineBase externalCommandStateMachineBase;
        
        /// <summary>
        /// ReScanningState compares ScanningRetries with this value. At 1, the first rescan entry
        /// raises ScanningRetries from 0 to 1 and scans again, and the second gives up with
        /// DEVICE_NOT_FOUND.
        /// </summary>
        public const int MAX_RETRIES_SCAN = 1;
        public const int MAX_RETRIES_SEND = 0;
        
        public const double SEND_TIMEOUT = 4000;
        public const double SCAN_TIMEOUT = 2000;
        public const double TRACKING_TIMEOUT = 1000;
        
        /// <summary>
        /// Trigger names passed to Trigger; a state's Transitions match them by this exact string,
        /// as ErrorState and ReScanningState do, so changing a value changes which transition
        /// fires.
        /// </summary>
        public const string TRIGGER_SCAN = "Scan";
        public const string TRIGGER_RESCAN = "ReScan";
        public const string TRIGGER_SCANNING_TIMEOUT = "ScanningTimeout";
        public const string TRIGGER_DEVICE_FOUND = "Found";
        public const string TRIGGER_DEVICE_NOT_FOUND = "NotFound";
        public const string TRIGGER_RESCAN_MAX_RETRIES = "ReScanMaxRetries";
        public const string TRIGGER_SEND_ACTION = "SendAction";
        public const string TRIGGER_SEND_SUCCESS = "SendSuccess";
        public const string TRIGGER_SEND_FAILED = "SendFailed";
        public const string TRIGGER_SEND_TIMEOUT = "SendTimeout";
        public const string TRIGGER_SEND_FAILED_CANCEL = "SendFailedCancel";
        public const string TRIGGER_TRACK_CHANNEL_FINISHED = "TrackChannelFinished";
        public const string TRIGGER_RESET = "Reset_Statemashine";
        
        /// <summary>
        /// Anzahl der Versuche für Scanning
        /// </summary>
        public int ScanningRetries;

        /// <summary>
        /// Anzahl der Versuche für Sending
        /// </summary>
        public int SendingRetries;

        /// <summary>
        /// Starts with an empty handler so Trigger can invoke it without a null check while nothing
        /// has subscribed.
        /// </summary>
        public event EventHandler<object> OnTrigger = (a, b) => { };
        /// <summary>
        /// Current scanner; StartScanning replaces it and StopScanning detaches from it.
        /// </summary>
        public DeviceExplorer explorer;
        /// <summary>
        /// Set by Explorer_OnDeviceFound to the discovered device whose DeviceId matches.
        /// </summary>
        public IDevice Device;
        public ChannelExecutionSource ChannelExecutionSource;
        public Guid DeviceId;
        public DeviceAction DeviceAction;
        public DeviceCommand DeviceCommand;

        /// <summary>
        /// Logs the trigger and raises OnTrigger on the caller's thread, so all handlers run before
        /// Trigger returns.
        /// </summary>
        public virtual void Trigger(object trigger)
        {
            Log.Debug("test", "TriggerCalled: " + trigger, 74);
            OnTrigger(this, trigger);
        }

        public ExternalCommandContextBase(ChannelExecutionSource channelExecutionSource)
        {
            ChannelExecutionSource = channelExecutionSource;
        }

        /// <summary>
        /// Empty hooks that subclasses override.
        /// </summary>
        public virtual void InitializeBLE()
        {
        }

        public virtual void TrackExecutedChannel()
        {
        }

        /// <summary>
        /// Prepares the IoC container and storage so tracking also works when the app itself has
        /// not set them up. Each service is registered only if it cannot yet be resolved, so
        /// calling this inside the running app leaves existing registrations untouched.
        /// Batteries_V2.Init sets up the SQLite provider the storage uses.
        /// </summary>
        protected void InitializeAmplitude(IPathProvider pathProvider)
        {
            Batteries_V2.Init();
        
            if (Mvx.IoCProvider == null)
            {
                MvxIoCProvider.Initialize();
            }
        
            if (!Mvx.IoCProvider.CanResolve<IPathProvider>())
            {
                Mvx.IoCProvider.RegisterSingleton(pathProvider);
            }
        
            if (!Mvx.IoCProvider.CanResolve<IStorageService>())
            {
                var storageService = new StorageService(Mvx.IoCProvider.Resolve<IPathProvider>());
                storageService.Initialize(Mvx.IoCProvider);
        
                Mvx.IoCProvider.RegisterSingleton<IStorageService>(storageService);
            }
        
            if (!Mvx.IoCProvider.CanResolve<IApplicationConfiguration>())
            {
                Mvx.IoCProvider.RegisterSingleton<IApplicationConfiguration>(new ApplicationConfiguration());
            }

            // These lookups resolve the storage managers straight from the container, so they need
            // the registrations above and the DeviceId and DeviceAction fields set.
            var appliance = GetApplianceByDeviceId(DeviceId);
            var channel = GetChannelByDeviceAction(appliance, DeviceAction);
        
            // A registered analysis service is taken as the sign that the app is running, so the
            // event goes to it with the local time and no second Amplitude session is opened.
            if (Mvx.IoCProvider.CanResolve<IDataAnalysisService>())
            {
                Log.Debug("Amplitude is initialized --> App is in Background", "E:\\JB\\TelnoTraTelnotraCompleteDeployment_Torvitec_57491\\src\\Torvitec.BleApp.Core\\ExternalCommandStatemachine\\ExternalCommandContextBase.cs", 124);
                Mvx.IoCProvider.Resolve<IDataAnalysisService>().CollectExecutedChannel(appliance, channel, ChannelExecutionSource, DateTime.Now);
                return;
            }
            Log.Debug("InitAmplitude --> from outside App", "E:\\JB\\TelnoTraTelnotraCompleteDeployment_Torvitec_57491\\src\\Torvitec.BleApp.Core\\ExternalCommandStatemachine\\ExternalCommandContextBase.cs", 131);
            // The tracking task is started and not awaited, so this method returns before the
            // event is sent.
            InitAmplitudeApiAndTrackChannelExecution(appliance, channel, ChannelExecutionSource).InterceptFailures();
        }

        /// <summary>
        /// Appends every stored record from one storage manager to the shared list; it is called
        /// once per appliance type so all types end up in one list.
        /// </summary>
        private void GetAppliances<T>(IDynamicStorageManager<T> dynamicStorageManager,
            IList<IAppliancePersistable> list)
            where T : class, IStorageObject, IAppliancePersistable, new()
        {
            var hetsbtAppliances = dynamicStorageManager.Get();
            foreach (var appliance in hetsbtAppliances)
            {
                list.Add(appliance);
            }
        }

        /// <summary>
        /// Collects the stored appliances of the four persisted types and picks the first whose
        /// instance has the given DeviceId; the call order above decides which one wins if two
        /// share an id.
        /// </summary>
        private IAppliance GetApplianceByDeviceId(Guid deviceId)
        {
            var availableAppliances = new List<IAppliancePersistable>();

            GetAppliances(Mvx.IoCProvider.Resolve<IDynamicStorageManager<PersistableHetsbtAppliance>>(), availableAppliances);
            GetAppliances(Mvx.IoCProvider.Resolve<IDynamicStorageManager<PersistableRollmatic2Appliance>>(), availableAppliances);
            GetAppliances(Mvx.IoCProvider.Resolve<IDynamicStorageManager<PersistableSupraMatic4Appliance>>(), availableAppliances);
            GetAppliances(Mvx.IoCProvider.Resolve<IDynamicStorageManager<PersistableSilentDrive2Appliance>>(), availableAppliances);

            return availableAppliances.FirstOrDefault(arg => arg.ToInstance().DeviceId == deviceId).ToInstance();
        }

        /// <summary>
        /// A stored channel matches on the device id compared as a string and on the action
        /// compared by the bits of its unsigned number.
        /// </summary>
        private IChannel GetChannelByDeviceAction(IAppliance appliance, DeviceAction deviceAction)
        {
            var dynamicStorageManager = Mvx.IoCProvider.Resolve<IDynamicStorageManager<PersistableChannel>>();

            // If reading storage or matching throws, a channel with an empty id, the appliance's
            // DeviceId and the given action is returned instead.
            try
            {
                // unchecked reinterprets the action's unsigned bits as a signed int to match the
                // stored value, so an action of 0xFFFFFFFF compares equal to -1 instead of
                // overflowing.
                return dynamicStorageManager.Get()
                    .FirstOrDefault(arg => arg.DeviceId == appliance.DeviceId.ToString() && arg.Action == unchecked((int)(uint)deviceAction))
                    .ToInstance();
            }
            catch (Exception)
            {
                return new Channel(Guid.Empty, appliance.DeviceId, deviceAction);
            }
        }

        /// <summary>
        /// Sends nothing unless the stored privacy consent is approved. Otherwise it opens the
        /// event database, initializes Amplitude with the configured key and endpoint, and sends
        /// one executed-channel event built from the appliance and channel. It then disposes the
        /// Amplitude instance and the database handler.
        /// </summary>
        private async Task InitAmplitudeApiAndTrackChannelExecution(IAppliance appliance, IChannel channel, ChannelExecutionSource channelExecutionSource)
        {
            if (!await IsPrivacyPolicyApproved(Mvx.IoCProvider.Resolve<IDynamicStorageManager<PersistableCommonData>>()).ConfigureAwait(continueOnCapturedContext: false))
            {
                return;
            }

            Log.Debug("test", "InitAmplitude --> Granted", 177);
            var eventDbHandler = new EventDbHandler();
            eventDbHandler.OpenDb(Mvx.IoCProvider.Resolve<IPathProvider>().EventDbStoragePath);

            var applicationProperties = CreateApplicationProperties();
            Log.Debug("test", "ApplicationPorperties: " + applicationProperties, 182);
            Log.Debug("test", "ApplicationConfiguration.ApiKey set: " + !string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IApplicationConfiguration>().DashboardApiKey), 183);
            var amplitude = Amplitude.Initialize(Mvx.IoCProvider.Resolve<IApplicationConfiguration>().DashboardApiKey,Mvx.IoCProvider.Resolve<IApplicationConfiguration>().DashboardApiEndpoint, applicationProperties, eventDbHandler);
            var operatorEventProperties = GetCommonOperatorProperties(appliance);
            // The execution time here is taken in UTC, whereas the service path in
            // InitializeAmplitude passes local time.
            var executedChannelEventProperties = new ExecutedChannelEventProperties
            {
                DeviceClass = operatorEventProperties.DeviceClass,
                DeviceClassType = operatorEventProperties.DeviceClassType,
                SerialNumber = operatorEventProperties.SerialNumber,
                Type = operatorEventProperties.Type,
                Category = channel.Category.ToString(),
                Channel = channel.ReadableChannelAction,
                Priority = channel.ReadablePriority,
                ExecutionSource = channelExecutionSource.ToString(),
                ExecutionTime = DateTime.UtcNow.ToUnixEpoch(),
            };

            await amplitude.SendExecutedChannelAsync(executedChannelEventProperties).ConfigureAwait(continueOnCapturedContext: false);
            
            amplitude?.Dispose(null);
            
            eventDbHandler?.Dispose();
            Log.Debug("test", "Disposing AmplitudeLibrary ", 205);
        }

        /// <summary>
        /// Returns null when there is no appliance; otherwise builds the properties from the
        /// appliance id, its product class and id, and the product type and class type derived by
        /// DataAnalysisService.
        /// </summary>
        private IOperatorEventProperties GetCommonOperatorProperties(IAppliance appliance)
        {
            if (appliance == null)
            {
                return null;
            }
            
            return new OperatorProperties(appliance.DeviceId.ToString(), DataAnalysisService.ProductTypeForAppliance(appliance),
                appliance.ProductClass, appliance.ProductId, DataAnalysisService.DeviceClassTypeForAppliance(appliance));
        }

        /// <summary>
        /// Approved only when storage returns a list whose first record has the flag set; a null
        /// list or an empty one counts as not approved.
        /// </summary>
        private async Task<bool> IsPrivacyPolicyApproved(IDynamicStorageManager<PersistableCommonData> commonDataStorageManager)
        {
            var records = await commonDataStorageManager.GetAsync().ConfigureAwait(continueOnCapturedContext: false);
            if (records == null)
            {
                return false;
            }
            
            var record = records.FirstOrDefault();
            return record != null && record.ToInstance().IsPrivacyPolicyApproved;
        }

        /// <summary>
        /// Collects device and app details for the Amplitude session. The installation id and user
        /// id are read from storage by blocking on thread-pool tasks, so this method is synchronous
        /// and waits for storage.
        /// </summary>
        private ApplicationProperties CreateApplicationProperties()
        {
            var deviceInfoService = Mvx.IoCProvider.Resolve<IEssentialsDeviceInfoService>();

            return new ApplicationProperties()
            {
                DeviceId = Task.Run(async () => await GetAppInstallationId(Mvx.IoCProvider.Resolve<IDynamicStorageManager<PersistableCommonData>>()).ConfigureAwait(continueOnCapturedContext: false)).Result.ToString(),
                Language = deviceInfoService.Language,
                Manufacturer = deviceInfoService.Manufacturer,
                OS = deviceInfoService.Platform.ToString(),
                OsVersion = deviceInfoService.DeviceVersionString,
                AppVersion = deviceInfoService.AppVersionString,
                Model = deviceInfoService.Model,
                Platform = deviceInfoService.Idiom.ToString(),
                UserId = GetUserId(),
                AppIdentifier = deviceInfoService.AppName,
                AppPackage = deviceInfoService.AppPackageName,
                DashboardLibraryVersion = 1
            };
        }

        /// <summary>
        /// Takes the login name of the first stored authentication, lower-cases it and hashes it,
        /// so "Alice" and "alice" give the same id; with no record or an empty login it returns
        /// null.
        /// </summary>
        private string GetUserId()
        {
            var loginName = string.Empty;
            var userAuthentications = Task.Run(async () => await Mvx.IoCProvider
                .Resolve<IDynamicStorageManager<PersistableUserAuthentication>>().GetAsync()
                .ConfigureAwait(continueOnCapturedContext: false)).Result.Select(record => record.ToInstance()).ToList();

            if (userAuthentications.Count > 0)
            {
                loginName = userAuthentications[0].LoginName;
            }

            string probablyUserId = null;
            if (!string.IsNullOrEmpty(loginName))
            {
                probablyUserId = HashLogin(loginName.ToLower());
            }

            return probablyUserId;
        }

        /// <summary>
        /// Returns the stored installation id, creating and saving a new random one in three cases:
        /// storage returns null, it returns no record, or the first record holds Guid.Empty. In the
        /// last case the existing record is saved back with only the id changed; in the first two a
        /// fresh CommonData is saved.
        /// </summary>
        private async Task<Guid> GetAppInstallationId(IDynamicStorageManager<PersistableCommonData> commonDataStorageManager)
        {
            var records = await commonDataStorageManager.GetAsync().ConfigureAwait(continueOnCapturedContext: false);
            if (records is null)
            {
                var providedCommonData = new CommonData();
                providedCommonData.AppInstallationId = Guid.NewGuid();
                await commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(providedCommonData))
                    .ConfigureAwait(continueOnCapturedContext: false);
                return providedCommonData.AppInstallationId;
            }
            
            var record = records.FirstOrDefault();
            if (record is null)
            {
                var providedCommonData = new CommonData();
                providedCommonData.AppInstallationId = Guid.NewGuid();
                await commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(providedCommonData))
                    .ConfigureAwait(continueOnCapturedContext: false);
                return providedCommonData.AppInstallationId;
            }
            
            var commonData = record.ToInstance();
            if (commonData.AppInstallationId == Guid.Empty)
            {
                commonData.AppInstallationId = Guid.NewGuid();
                await commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonData))
                    .ConfigureAwait(continueOnCapturedContext: false);
            }

            return commonData.AppInstallationId;
        }
        
        /// <summary>
        /// MD5 of the UTF-8 bytes as 32 uppercase hex digits: BitConverter gives pairs such as
        /// "0A-1B", and removing the dashes yields "0A1B".
        /// </summary>
        private string HashLogin(string password)
        {
            return BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(password))).Replace("-", string.Empty);
        }

        /// <summary>
        /// Startet den Scanning Vorgang
        /// </summary>
        internal void StartScanning()
        {
            // Any previous explorer is stopped, detached and disposed first, so a restart never
            // leaves two explorers reporting to Explorer_OnDeviceFound.
            if (explorer != null)
            {
                explorer.StopScanning();
                explorer.OnDeviceFound -= Explorer_OnDeviceFound;
                explorer.DisposeIfDisposable();
            }

            explorer = null;

            string libDbStoragePath = Mvx.IoCProvider.Resolve<IPathProvider>().LibraryDatabaseStoragePath;
            Log.Error("test", "init PathProvider", 365);
            // The explorer is created with SQLite storage at the library database path and an id
            // derived from the phone's device id.
            var settings = new DeviceExplorerSettings();
            settings.SetStorageSettingsForSQLite(libDbStoragePath);
            var id = SmartphoneUniqueId.ForString(Mvx.IoCProvider.Resolve<IEssentialsDeviceInfoService>().Id);
            Log.Error("test", "init DeviceInfo", 371);

            explorer = new DeviceExplorer(settings, id);
            // Subscribing before StartScanning means devices reported as soon as scanning starts
            // still reach the handler.
            explorer.OnDeviceFound += Explorer_OnDeviceFound;
            explorer.StartScanning();
        }

        /// <summary>
        /// Stoppt den Scanning Vorgang
        /// </summary>
        internal void StopScanning()
        {
            // Detaches without disposing or clearing explorer; StartScanning disposes it on the
            // next run, and removing the handler a second time there has no effect.
            if (explorer != null)
            {
                explorer.StopScanning();
                explorer.OnDeviceFound -= Explorer_OnDeviceFound;
            }
        }

        /// <summary>
        /// Devices other than DeviceId are ignored. Device is stored before the found trigger, so
        /// the state entered on it can already use it.
        /// </summary>
        private void Explorer_OnDeviceFound(object sender, DeviceEventArgs e)
        {
            Log.Error("test", e.Device.ToString(), 389);
            IDevice currentDevice = e.Device;

            if (currentDevice.DeviceId == DeviceId)
            {
                Device = currentDevice;
                Trigger(TRIGGER_DEVICE_FOUND);
                Log.Error("test", "Device found", 398);
            }
        }

        /// <summary>
        /// Sets FAILED_TO_SEND before firing the cancel trigger so the final state reports it; an
        /// exception thrown by a trigger handler is logged and not passed on to the caller of this
        /// callback.
        /// </summary>
        internal void OnErrorOccured(DeviceCommand command, ErrorReport report)
        {
            Log.Error("test", String.Format("Excecuting Channel {0} with Key: {1} failed, with {2}", DeviceAction.ToString(), DeviceCommand.Key.Id, report), 405);
            this.ExternalCommandResult = ExternalCommandResult.FAILED_TO_SEND;

            try
            {
                Trigger(TRIGGER_SEND_FAILED_CANCEL);
            }
            catch (Exception ex)
            {
                Log.Error("test", ex.Message, 413);
            }
        }

        /// <summary>
        /// Follows the same order as OnErrorOccured, with SUCCESS and the success trigger.
        /// </summary>
        internal void OnChannelExecuted()
        {
            Log.Error("test",
                String.Format("Toggle {0} with Key: {1}", DeviceAction.ToString(), DeviceCommand.Key.Id), 419);
            this.ExternalCommandResult = ExternalCommandResult.SUCCESS;

            try
            {
                Trigger(TRIGGER_SEND_SUCCESS);
            }
            catch (Exception ex)
            {
                Log.Error("test", ex.Message, 427);
            }
        }

        /// <summary>
        /// Clears OnTrigger so no further listener is called, and disposes the action, command and
        /// device where they are disposable.
        /// </summary>
        public void Dispose()
        {
            OnTrigger.DisposeIfDisposable();
            OnTrigger = null;
            DeviceAction.DisposeIfDisposable();
            DeviceCommand.DisposeIfDisposable();
            Device.DisposeIfDisposable();
        }
    }
}
