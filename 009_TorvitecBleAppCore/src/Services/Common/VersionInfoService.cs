using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.Core;
using Torvitec.App.Core.Messages;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.VersionInfo;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Persistance;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using SAL.DynamicStorage;
using UTIL.Logging;

namespace Torvitec.BleApp.Core.Services.Common
{
	/// <inheritdoc cref="IVersionInfoService"/>
	public class VersionInfoService : IVersionInfoService, IDisposable
	{
		private readonly IDynamicStorageManager<PersistableCommonData> _commonDataStorageManager;
		
		private readonly IPathProvider _pathProvider;
		private readonly IEssentialsDeviceInfoService _deviceInfoService;
		private readonly IMvxMessenger _mvxMessenger;

		/// <summary>
		/// The subscription token is held for the lifetime of the service and disposed in Dispose
		/// to end the subscription.
		/// </summary>
		private IDisposable _applicationPausedMessage;

		private IVersionInfoHandler _versionInfoHandler;

		/// <summary>
		/// Initializes a new instance of the <see cref="VersionInfoService"/> class.
		/// </summary>
		/// <param name="commonDataStorageManager">Instance of an <see cref="IDynamicStorageManager{TStorageType}"/>.</param>
		/// <param name="pathProvider">PathProvider</param>
		/// <param name="deviceInfoService">DeviceInfomService</param>
		/// <param name="mvxMessenger">Instance of an mvxMessenger.</param>
		public VersionInfoService(IDynamicStorageManager<PersistableCommonData> commonDataStorageManager, IPathProvider pathProvider, IEssentialsDeviceInfoService deviceInfoService, IMvxMessenger mvxMessenger)
		{
			Guard.NotNull(commonDataStorageManager, nameof(commonDataStorageManager));
			Guard.NotNull(pathProvider, nameof(pathProvider));
			Guard.NotNull(deviceInfoService, nameof(deviceInfoService));
			Guard.NotNull(mvxMessenger, nameof(mvxMessenger));

			_commonDataStorageManager = commonDataStorageManager;
			_pathProvider = pathProvider;
			_deviceInfoService = deviceInfoService;
			_mvxMessenger = mvxMessenger;

			// Only the handler is created here; its database is opened lazily in
			// GetVersionInfoForCurrentVersion.
			_versionInfoHandler = new VersionInfoHandler();

			_applicationPausedMessage = _mvxMessenger.Subscribe<ApplicationPausedMessage>(OnApplicationPaused);
		}

		private void OnApplicationPaused(ApplicationPausedMessage obj)
		{
			//We need to close the connection to the LiteDB by disposing the versionInfoHandler
			_versionInfoHandler?.Dispose();
			// Nulled so that the next GetVersionInfoForCurrentVersion creates a fresh handler and
			// reopens the database.
			_versionInfoHandler = null;
		}

		/// <inheritdoc />
		public async Task<bool> ShouldShowVersionInfo()
		{
			// No stored data means release notes were never marked as shown, so they are shown.
			var persistableCommonDataEntries = await _commonDataStorageManager.GetAsync().ConfigureAwait(false);

			if (persistableCommonDataEntries is null)
				return true;
			
			var persistableCommonData = persistableCommonDataEntries.FirstOrDefault();
			if (persistableCommonData is null)
				return true;
			
			var commonData = persistableCommonData.ToInstance();
			var appVersionString = _deviceInfoService.AppVersionString;

			// No version recorded yet counts as a new version.
			if (commonData.AppVersionString == null)
				return true;

			// This is an ordinal, case-sensitive comparison of the whole version string. Any
			// difference, including a downgrade, shows the release notes again.
			return !commonData.AppVersionString.Equals(appVersionString);
		}

		/// <inheritdoc />
		public async Task<bool> SetHasShownVersionInfoForThisVersion()
		{
			try
			{
				// Returns true only when the current app version was written. Storage failures are
				// logged and reported as false.
				var persistableCommonDataEntries = await _commonDataStorageManager.GetAsync().ConfigureAwait(false);
				if (persistableCommonDataEntries is null)
				{
					var commonData = new CommonData();
					commonData.AppVersionString = _deviceInfoService.AppVersionString;
					
					await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonData)).ConfigureAwait(false);
					return true;
				}
				
				var persistableCommonData = persistableCommonDataEntries.FirstOrDefault();
				if (persistableCommonData is null)
				{
					var commonData = new CommonData();
					commonData.AppVersionString = _deviceInfoService.AppVersionString;
					
					await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonData)).ConfigureAwait(false);
					return true;
				}
				
				var commonDataInstance = persistableCommonData.ToInstance();
				commonDataInstance.AppVersionString = _deviceInfoService.AppVersionString;
				
				await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonDataInstance)).ConfigureAwait(false);

				return true;
			}
			catch (Exception ex)
			{
				Log.Debug(ex.Message);
			}

			return false;
		}

		/// <inheritdoc />
		public Task<VersionInfoModel> GetVersionInfoForCurrentVersion(string appIdentifier)
		{
			Guard.NotNull(appIdentifier, nameof(appIdentifier));

			if (_versionInfoHandler is null)
			{
				_versionInfoHandler = new VersionInfoHandler();
			}

			//Note - we are not disposing the release notes handler, when leaving the page. The reason is that accessing the sqlite database requires a lot of time.
			//Disposing means closing the database connection and reopening it, when leaving the page. This causes a perceivable delay. Especially for testing this is not/hardly tolerable.
			//To Resolve this, the db connection is closed within the ApplicationPaused event, which is triggert by way of app lifecycle handler.
			if (_versionInfoHandler.IsOpen == false)
				_versionInfoHandler.OpenDb(_pathProvider.ReleaseNotesStoragePath);

			var deviceInfo = Mvx.IoCProvider.Resolve<IEssentialsDeviceInfoService>();
			Guard.NotNull(deviceInfo, nameof(deviceInfo));

			// The language key is the two-letter ISO code of the current UI culture, lower-cased
			// with the invariant culture, for example "de" for a German UI.
			var data = _versionInfoHandler.GetVersionInfo(appIdentifier, deviceInfo.AppVersionString, Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower(CultureInfo.InvariantCulture));
			
			//If release notes for the requested appIdentifier are not available, fallback to the Telnotra app ids
			if (data == VersionInfoModel.Empty)
			{
				// The fallback uses the same version and language. If it also finds nothing,
				// VersionInfoModel.Empty is returned.
				data = _versionInfoHandler.GetVersionInfo("eu.torvitec.ast.telnotra", deviceInfo.AppVersionString, Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower(CultureInfo.InvariantCulture));
			}
			
			// The lookup runs synchronously; the Task only wraps the result.
			return Task.FromResult(data);
		}

		/// <summary>
		/// Disposes the instance.
		/// </summary>
		public void Dispose()
		{
			// Both fields are nulled after disposal, so a second call does nothing.
			_applicationPausedMessage?.Dispose();
			_applicationPausedMessage = null;

			_versionInfoHandler?.Dispose();
			_versionInfoHandler = null;
		}
	}
}
