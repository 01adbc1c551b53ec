/*
 * Keeps one backup of the app's data per account at the backend, and this phone's view of it in a
 * local state row keyed by the installation id. FetchRemoteAsync asks the server for its backup
 * and classifies it against the local state. BackupAsync and RestoreAsync use that class to decide
 * whether to upload the DataRecord the adapters fill, or to load one and hand it to each adapter.
 * Data change messages schedule a delayed, debounced backup, and authentication messages start the
 * interactive restore or logout backup flows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using SAL.DynamicStorage;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Messages;
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Core.Backup;
using Torvitec.BleApp.Core.Backup.Data;
using Torvitec.BleApp.Core.Backup.UserInteraction;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Converters;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ApiRequests;
using Torvitec.BleApp.Core.Models.ApiResponses;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.BleApp.Core.WebApi;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Services
{
    /// <summary>
    /// Backup of the app's data (appliances, keys, purchases, shares) at the backend, one per
    /// account. The phone is told apart by its installation id; the local state keeps the server's
    /// timestamp of the last backup or restore and whether data changed since. On login the
    /// remote backup is restored, on logout the data is backed up first (both with the user).
    /// </summary>
    public class BackupService : IBackupService, IDisposable
    {
        private readonly IApiProviderService _apiProvider;
        private readonly IUserAccesstokenProvider _accesstokenProvider;
        private readonly IUserAuthenticationService _authenticationService;
        /// <summary>
        /// Holds the local backup state rows; GetLocalBackupState picks the row whose RowID equals
        /// the installation id.
        /// </summary>
        private readonly IDynamicStorageManager<PersistableBackupState> _stateStorage;
        private readonly IDataAnalysisService _dataAnalysisService;
        private readonly IEssentialsDeviceInfoService _deviceInfo;
        private readonly IApplicationConfiguration _applicationConfiguration;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxMessenger _messenger;
        private readonly ILogger _logger;
        /// <summary>
        /// The subscription tokens live as long as the service, because MvxMessenger's default
        /// subscriptions are weak and end once their token is collected; Dispose ends them
        /// explicitly.
        /// </summary>
        private readonly MvxSubscriptionToken _authenticationSubscription;
        private readonly MvxSubscriptionToken _dataChangeSubscription;
        /// <summary>
        /// Source of the pending delayed backup; each RequestBackup cancels the previous one and
        /// replaces it, so only the newest request's timer can run out.
        /// </summary>
        private CancellationTokenSource _requestedBackup;

        public BackupService(IApiProviderService apiProvider, IUserAccesstokenProvider accesstokenProvider, IUserAuthenticationService authenticationService,
            IDynamicStorageManager<PersistableBackupState> stateStorage, IDataAnalysisService dataAnalysisService, IEssentialsDeviceInfoService deviceInfo,
            IApplicationConfiguration applicationConfiguration, IUserDialogs userDialogs, IMvxMessenger messenger, ILogger logger, IMvxIoCProvider iocProvider)
        {
            Guard.NotNull(apiProvider, nameof(apiProvider));
            Guard.NotNull(accesstokenProvider, nameof(accesstokenProvider));
            Guard.NotNull(authenticationService, nameof(authenticationService));
            Guard.NotNull(stateStorage, nameof(stateStorage));
            Guard.NotNull(dataAnalysisService, nameof(dataAnalysisService));
            Guard.NotNull(deviceInfo, nameof(deviceInfo));
            Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(messenger, nameof(messenger));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(iocProvider, nameof(iocProvider));

            _apiProvider = apiProvider;
            _accesstokenProvider = accesstokenProvider;
            _authenticationService = authenticationService;
            _stateStorage = stateStorage;
            _dataAnalysisService = dataAnalysisService;
            _deviceInfo = deviceInfo;
            _applicationConfiguration = applicationConfiguration;
            _userDialogs = userDialogs;
            _messenger = messenger;
            _logger = logger;

            // The adapters run in this order both when filling a DataRecord for a backup and when
            // restoring from one.
            DataAdapters = new List<IBackupDataAdapter>
            {
                iocProvider.IoCConstruct<KeyChainBackupDataAdapter>(),
                iocProvider.IoCConstruct<NotificationSettingsBackupDataAdapter>(),
                iocProvider.IoCConstruct<PurchasesBackupDataAdapter>(),
                iocProvider.IoCConstruct<PurchaseItemBackupDataAdapter>(),
            };

            _authenticationSubscription = messenger.Subscribe<AuthenticationStatusMessage>(OnAuthenticationStatusChanged);
            // Every significant data change schedules a backup; the returned task is not awaited
            // here.
            _dataChangeSubscription = messenger.Subscribe<SignificantDataChangeMessage>(_ => RequestBackup());
        }

        public IList<IBackupDataAdapter> DataAdapters { get; }

        /// <summary>
        /// This id is both the local state's row key and the DeviceId sent to the server, so
        /// comparing it with a backup's DeviceId tells whether that backup came from this
        /// installation.
        /// </summary>
        private Guid InstallationId => _dataAnalysisService.AppInstallationId;

        public async Task<ILocalBackupState> GetLocalBackupState(CancellationToken cancellationToken = default)
        {
            var id = InstallationId;
            // All state rows are loaded and filtered here; with none for this id, a new
            // LocalBackupState for it is returned without being stored.
            var stored = (await _stateStorage.GetAsync().ConfigureAwait(false)).FirstOrDefault(s => s.RowID == id);
            return stored?.ToInstance() ?? new LocalBackupState(id);
        }

        /// <summary>
        /// Marks the data as changed and backs it up after the configured delay, once for changes
        /// coming close together; only while logged in.
        /// </summary>
        public async Task RequestBackup()
        {
            // The request flag is stored before the delay starts, so the change still counts as
            // unsaved if the delayed backup is cancelled, fails or never runs; a check with
            // matching timestamps then reports Archaic rather than Current.
            var local = await GetLocalBackupState().ConfigureAwait(false);
            local.BackupRequested = true;
            await _stateStorage.SetAsync(PersistableBackupState.ForInstance(local)).ConfigureAwait(false);

            // Debounce: with a delay of 10 s, changes at 0 s, 3 s and 5 s cancel the first two
            // timers, and a single backup starts at 15 s.
            _requestedBackup?.Cancel();
            var cancellation = _requestedBackup = new CancellationTokenSource();
            _ = Task.Run(async () =>
            {
                try
                {
                    // Cancelling the source makes Task.Delay throw OperationCanceledException,
                    // which the second catch swallows.
                    await Task.Delay(_applicationConfiguration.BackgroundBackupDelay, cancellation.Token).ConfigureAwait(false);
                    // After the delay the backup runs only while logged in; otherwise the stored
                    // request flag stays set for a later backup.
                    if (await _authenticationService.IsLoggedIn().ConfigureAwait(false))
                    {
                        await PerformBackup(cancellationToken: cancellation.Token).ConfigureAwait(false);
                    }
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    _logger.LogWarning($"Requested backup failed: {ex.Message}");
                }
                catch (OperationCanceledException)
                {
                }
            });
        }

        public async Task<IRemoteBackupState> FetchRemoteBackupState(CancellationToken cancellationToken = default)
        {
            // The backup payload read along with the state is dropped here.
            var (state, _) = await FetchRemoteAsync(cancellationToken).ConfigureAwait(false);
            return state;
        }

        public async Task<OperationResult> PerformBackup(IProgressDialog dialog = null, bool force = false, CancellationToken cancellationToken = default)
        {
            // The started message comes before the work, and one finished message follows,
            // carrying either the result or the exception, which is then rethrown.
            _messenger.Publish(new BackupPerformStartedMessage(this));
            try
            {
                var result = await BackupAsync(dialog, force, cancellationToken).ConfigureAwait(false);
                _messenger.Publish(new BackupPerformFinishedMessage(this, result));
                return result;
            }
            catch (Exception ex)
            {
                _messenger.Publish(new BackupPerformFinishedMessage(this, ex));
                throw;
            }
        }

        public async Task<OperationResult> PerformRestore(IProgressDialog dialog = null, bool force = false, CancellationToken cancellationToken = default)
        {
            // Same message pattern as PerformBackup, using the restore messages.
            _messenger.Publish(new BackupRestoreStartedMessage(this));
            try
            {
                var result = await RestoreAsync(dialog, force, cancellationToken).ConfigureAwait(false);
                _messenger.Publish(new BackupRestoreFinishedMessage(this, result));
                return result;
            }
            catch (Exception ex)
            {
                _messenger.Publish(new BackupRestoreFinishedMessage(this, ex));
                throw;
            }
        }

        /// <summary>
        /// A login whose access token the server no longer takes (the account logged in
        /// elsewhere) is renewed, and ended when that fails.
        /// </summary>
        public async Task CheckMultipleLogin(CancellationToken cancellationToken = default)
        {
            // Without an access token nobody is logged in, so there is nothing to check.
            var accesstoken = await _accesstokenProvider.CurrentAccesstoken.ConfigureAwait(false);
            if (accesstoken == null)
            {
                return;
            }

            using var response = await _apiProvider.GetBackupApi().Check(accesstoken, cancellationToken).ConfigureAwait(false);
            // Only a 401 leads to a renewal; the logout is forced when the renewal gives anything
            // but LoginSucceeded, and every other status is ignored.
            if (response.StatusCode == HttpStatusCode.Unauthorized
                && await _authenticationService.RenewLogin().ConfigureAwait(false) != ApiResponseCode.LoginSucceeded)
            {
                await _authenticationService.ForceLogout().ConfigureAwait(false);
            }
        }

        public Task<DataRecord> DeserializeBackupData(string serializedBackup)
        {
            Guard.NotNull(serializedBackup, nameof(serializedBackup));
            // The shared SerializerOptions let the record's types resolve through
            // DataRecordJsonConverterTypeResolver; JSON holding null gives a null record.
            return Task.FromResult(JsonSerializer.Deserialize<DataRecord>(serializedBackup, SerializerOptions));
        }

        /// <summary>
        /// Built once and shared by every serialization and deserialization of DataRecord, so both
        /// directions use the same settings.
        /// </summary>
        private static JsonSerializerOptions SerializerOptions { get; } = CreateSerializerOptions();

        private static JsonSerializerOptions CreateSerializerOptions()
        {
            var options = new TelnoTraJsonSettingsBuilder().Build();
            options.TypeInfoResolver = new DataRecordJsonConverterTypeResolver();
            return options;
        }

        /// <summary>
        /// Returns the classified state and, when the server had a backup, the parsed backup
        /// itself, which BackupAsync needs to choose between save and update.
        /// </summary>
        private async Task<(IRemoteBackupState State, BackupResponse Backup)> FetchRemoteAsync(CancellationToken cancellationToken)
        {
            // Throws UnauthorizedAccessException when no one is logged in, before any request is
            // made.
            var accesstoken = await RequireAccesstokenAsync().ConfigureAwait(false);
            using var response = await _apiProvider.GetBackupApi().Check(accesstoken, cancellationToken).ConfigureAwait(false);

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return (new RemoteBackupState(BackupState.Absent), null);
            }

            // A 401 is raised as an exception rather than returned as a state, so the Perform
            // callers see it in their finished message and through the rethrow.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException("The login is no longer valid");
            }

            // Any other failing status, such as 500, is reported as Unknown without a backup; a
            // restore then stops with Unavailable, and so does a backup unless forced.
            if (!response.IsSuccessStatusCode)
            {
                return (new RemoteBackupState(BackupState.Unknown), null);
            }

            var backup = await ReadBackupAsync(response, cancellationToken).ConfigureAwait(false);
            var local = await GetLocalBackupState(cancellationToken).ConfigureAwait(false);

            BackupState state;
            // Checked in order: a backup from another installation is DifferentDevice; a local
            // state that never stored a server timestamp is RemoteOnly; equal timestamps with no
            // pending request are Current; anything else, e.g. local 1000 against server 1200, or
            // both 1000 with BackupRequested set, is Archaic.
            if (backup.DeviceId != local.Id.ToString())
                state = BackupState.DifferentDevice;
            else if (local.RemoteTimestamp == null)
                state = BackupState.RemoteOnly;
            else if (local.RemoteTimestamp == backup.Timestamp && !local.BackupRequested)
                state = BackupState.Current;
            else
                state = BackupState.Archaic;

            // The server's timestamp is read as seconds since the Unix epoch.
            return (new RemoteBackupState(state, backup.DeviceId, backup.DeviceName, DateTimeOffset.FromUnixTimeSeconds(backup.Timestamp)), backup);
        }

        private async Task<OperationResult> BackupAsync(IProgressDialog dialog, bool force, CancellationToken cancellationToken)
        {
            var (remote, backup) = await FetchRemoteAsync(cancellationToken).ConfigureAwait(false);

            // With force every state goes on to the upload; without it Absent and Archaic are not
            // listed in the switch and so continue.
            if (!force)
            {
                switch (remote.State)
                {
                    case BackupState.DifferentDevice:
                        return OperationResult.SkippedDifferentDevice(remote);
                    case BackupState.Current:
                        return OperationResult.SkippedCurrent();
                    case BackupState.RemoteOnly:
                        // The data is only at the server: uploading would overwrite it.
                        return OperationResult.SkippedArchaic();
                    case BackupState.Unknown:
                        return OperationResult.Unavailable();
                }
            }

            var record = new DataRecord();
            foreach (var adapter in DataAdapters)
            {
                await adapter.BackupInto(record, dialog).ConfigureAwait(false);
            }

            // Only appliances, keys and purchases count as data; a record that holds none of them
            // is not uploaded unless forced.
            if (!force && record.Appliances.Count == 0 && record.Keys.Count == 0 && record.Purchases.Count == 0)
            {
                return OperationResult.SkippedNoData();
            }

            var local = await GetLocalBackupState(cancellationToken).ConfigureAwait(false);
            var accesstoken = await RequireAccesstokenAsync().ConfigureAwait(false);
            var api = _apiProvider.GetBackupApi();
            var data = JsonSerializer.Serialize(record, SerializerOptions);

            // With no backup on the server (Absent, or Unknown when forced) a new one is saved;
            // otherwise the existing one is updated, naming its current DeviceId as OldDeviceId.
            using var response = backup == null
                ? await api.Save(new SaveBackupRequest { Accesstoken = accesstoken, DeviceId = local.Id.ToString(), DeviceName = _deviceInfo.Name, Data = data }, cancellationToken).ConfigureAwait(false)
                : await api.Update(new UpdateBackupRequest { Accesstoken = accesstoken, DeviceId = local.Id.ToString(), DeviceName = _deviceInfo.Name, Data = data, OldDeviceId = backup.DeviceId }, cancellationToken).ConfigureAwait(false);

            // On refusal the local state is left as it was, so a pending backup request stays set.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning($"The backup was refused with status code {response.StatusCode}");
                return OperationResult.Unavailable();
            }

            // The server's answer is read as the saved backup, and its timestamp becomes the
            // RemoteTimestamp of a new state row under this installation's id.
            var saved = await ReadBackupAsync(response, cancellationToken).ConfigureAwait(false);
            await StoreLocalStateAsync(local.Id, saved.Timestamp).ConfigureAwait(false);
            return OperationResult.Updated();
        }

        private async Task<OperationResult> RestoreAsync(IProgressDialog dialog, bool force, CancellationToken cancellationToken)
        {
            var (remote, _) = await FetchRemoteAsync(cancellationToken).ConfigureAwait(false);

            // Absent and Unknown stop the restore even when forced; DifferentDevice and Current
            // stop it only without force, and RemoteOnly and Archaic are not listed, so they go on
            // to load.
            switch (remote.State)
            {
                case BackupState.Absent:
                    return OperationResult.SkippedNoData();
                case BackupState.Unknown:
                    return OperationResult.Unavailable();
                case BackupState.DifferentDevice when !force:
                    return OperationResult.SkippedDifferentDevice(remote);
                case BackupState.Current when !force:
                    return OperationResult.SkippedCurrent();
            }

            var accesstoken = await RequireAccesstokenAsync().ConfigureAwait(false);
            using var response = await _apiProvider.GetBackupApi().Load(new LoadBackupRequest { Accesstoken = accesstoken }, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                return OperationResult.Unavailable();
            }

            var backup = await ReadBackupAsync(response, cancellationToken).ConfigureAwait(false);
            var record = await DeserializeBackupData(backup.Data).ConfigureAwait(false);
            // A record whose Version differs from the one a new DataRecord carries is not applied
            // at all, so no adapter sees it.
            if (record.Version != new DataRecord().Version)
            {
                return OperationResult.RecordVersionMismatch();
            }

            // Adapters apply the record in list order, and the local timestamp is written only
            // after all of them have finished without throwing.
            foreach (var adapter in DataAdapters)
            {
                await adapter.RestoreFrom(record, dialog).ConfigureAwait(false);
            }

            var local = await GetLocalBackupState(cancellationToken).ConfigureAwait(false);
            await StoreLocalStateAsync(local.Id, backup.Timestamp).ConfigureAwait(false);

            // The backup of another phone now belongs to this one: it is written back under this
            // phone's id.
            if (remote.State == BackupState.DifferentDevice)
            {
                // The forced backup's own result is not part of what this restore returns.
                await BackupAsync(dialog, force: true, cancellationToken).ConfigureAwait(false);
            }

            return OperationResult.Updated();
        }

        /// <summary>
        /// Writes a new state row for the id with the given server timestamp; BackupRequested is
        /// not set here.
        /// </summary>
        private async Task StoreLocalStateAsync(Guid id, int remoteTimestamp)
        {
            var state = new LocalBackupState(id, remoteTimestamp);
            await _stateStorage.SetAsync(PersistableBackupState.ForInstance(state)).ConfigureAwait(false);
        }

        private async Task<string> RequireAccesstokenAsync()
        {
            // A null token is turned into an exception, so the fetch, backup and restore paths
            // stop before sending any request.
            return await _accesstokenProvider.CurrentAccesstoken.ConfigureAwait(false)
                   ?? throw new UnauthorizedAccessException("No user is logged in");
        }

        private static async Task<BackupResponse> ReadBackupAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            var content = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            // Read with the serializer's default options, not SerializerOptions; the backup's Data
            // stays a string that DeserializeBackupData parses later.
            return JsonSerializer.Deserialize<BackupResponse>(content)
                   ?? throw new InvalidOperationException("The server answered without a backup");
        }

        /// <summary>
        /// Completes the message once the backup flow that goes with it ends: a restore after a
        /// login by the user, a backup before a logout by the user.
        /// </summary>
        private void OnAuthenticationStatusChanged(AuthenticationStatusMessage message)
        {
            // Status changes not made by the user are completed at once as successful, without any
            // backup flow.
            if (!message.UserInteraction)
            {
                message.Complete(CompletionState.Success);
                return;
            }

            // The flow runs in the background: a login starts an interactive restore, a logout a
            // backup ahead of it. A failure is logged and the message is completed as Faulted.
            _ = Task.Run(async () =>
            {
                IDispatchable flow = message.IsLoggedIn
                    ? new InteractiveRestore(this, _userDialogs)
                    : new BackupOnLogout(this, _userDialogs);

                var succeeded = false;
                try
                {
                    succeeded = await flow.Dispatch().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    _logger.LogWarning($"Backup flow on authentication change failed: {ex.Message}");
                }

                message.Complete(succeeded ? CompletionState.Success : CompletionState.Faulted);
            });
        }

        public void Dispose()
        {
            // Cancels a pending delayed backup, so a backup that is already running sees its token
            // cancelled, and ends both subscriptions.
            _requestedBackup?.Cancel();
            _authenticationSubscription.Dispose();
            _dataChangeSubscription.Dispose();
        }
    }
}
