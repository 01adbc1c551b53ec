/*
 * Decides whether the missing-login popup should appear, and stores the user's "don't show again"
 * choice in the first common-data entry of the dynamic storage. Reads treat a missing store or a
 * missing entry as "show the popup". Writes either create a fresh CommonData or update the first
 * stored one. A subscription taken in the constructor resets the choice to false whenever an
 * authentication message reports a logout, so the popup can appear again afterwards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.Core;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Persistance;
using MvvmCross.Plugin.Messenger;
using SAL.DynamicStorage;
using UTIL.Logging;
using Torvitec.Core.Threading.Tasks;

namespace Torvitec.BleApp.Core.Services.Common
{
	/// <summary>
	/// The MissingLoginService is used to realize the "you have a missing login information" popup.
	/// </summary>
	public class MissingLoginService : IMissingLoginService
	{
		private readonly IDynamicStorageManager<PersistableCommonData> _commonDataStorageManager;
		private readonly IMvxMessenger _messageBus;
		/// <summary>
		/// The token is kept in a field because MvvmCross messenger subscriptions are held weakly
		/// by default, and the logout subscription ends once its token is collected.
		/// </summary>
		private readonly MvxSubscriptionToken _authenticationStatusToken;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="MissingLoginService"/> class.
		/// </summary>
		/// <param name="commonDataStorageManager">Instance of a <see cref="IDynamicStorageManager{TStorageType}"/>.</param>
		/// <param name="messageBus"> Instance of an message bus.</param>
		public MissingLoginService(IDynamicStorageManager<PersistableCommonData> commonDataStorageManager, IMvxMessenger messageBus)
		{
			Guard.NotNull(commonDataStorageManager, nameof(commonDataStorageManager));
			Guard.NotNull(messageBus, nameof(messageBus));
			
			_commonDataStorageManager = commonDataStorageManager;
			_messageBus = messageBus;
			
			_authenticationStatusToken = _messageBus.Subscribe<AuthenticationStatusMessage>(OnAuthenticationStatusChanged);
		}
		
		/// <inheritdoc />
		public async Task<bool> ShouldShowMissingLoginPopup()
		{
			var persistableCommonDataEntries = await _commonDataStorageManager.GetAsync().ConfigureAwait(false);

			// A null entry collection and an empty one both fall back to showing the popup, so a
			// fresh install shows it.
			if (persistableCommonDataEntries is null)
				return true;
			
			var persistableCommonData = persistableCommonDataEntries.FirstOrDefault();
			if (persistableCommonData is null)
				return true;
			
			var commonData = persistableCommonData.ToInstance();

			// Only the first entry counts, and any later entries are ignored.
			return commonData.DontShowMissingLoginPopup == false;
		}

		/// <inheritdoc />
		public async Task SaveDontShowMissingLoginPopupAsync(bool dontShowMissingLoginPopup)
		{
			try
			{
				var persistableCommonDataEntries = await _commonDataStorageManager.GetAsync().ConfigureAwait(false);
				// With nothing stored, a new CommonData carrying only this flag is written, so its
				// other fields keep their defaults.
				if (persistableCommonDataEntries is null)
				{
					var commonData = new CommonData();
					commonData.DontShowMissingLoginPopup = dontShowMissingLoginPopup;
					
					await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonData)).ConfigureAwait(false);
					return;
				}
				
				var persistableCommonData = persistableCommonDataEntries.FirstOrDefault();
				if (persistableCommonData is null)
				{
					var commonData = new CommonData();
					commonData.DontShowMissingLoginPopup = dontShowMissingLoginPopup;
					
					await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonData)).ConfigureAwait(false);
					return;
				}
				
				// Otherwise the first entry is turned into an instance, changed and written back,
				// which keeps its other settings.
				var commonDataInstance = persistableCommonData.ToInstance();
				commonDataInstance.DontShowMissingLoginPopup = dontShowMissingLoginPopup;
				
				await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonDataInstance)).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				// Failures are logged at debug level and swallowed, so the caller never sees an
				// exception, even when the choice was not stored.
				Log.Debug(ex.Message);
			}
		}

		private void OnAuthenticationStatusChanged(AuthenticationStatusMessage authenticationStatusMessage)
		{
			Guard.NotNull(authenticationStatusMessage, nameof(authenticationStatusMessage));
            
			//In case the user has logged out, we have to reset the missing login popup setting also
			if (authenticationStatusMessage.IsLoggedIn == false)
			{
				// This call is not awaited, so the handler returns at once and the write finishes
				// later.
				SaveDontShowMissingLoginPopupAsync(false).InterceptFailures();
			}
		}
	}
}
