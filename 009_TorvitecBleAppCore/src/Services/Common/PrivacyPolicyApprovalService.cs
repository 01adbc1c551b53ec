/*
 * Tracks two persisted flags in the first common-data entry: whether the privacy policy was
 * approved, and whether its popup was already shown. Each reader falls back to a default when the
 * store or its first entry is missing. Each writer either creates a new CommonData holding only
 * its one flag, or updates the first stored entry and writes it back. Only approval changes are
 * announced on the message bus, and only after the write completes.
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

namespace Torvitec.BleApp.Core.Services.Common
{
	/// <inheritdoc cref="IPrivacyPolicyApprovalService"/>
	public class PrivacyPolicyApprovalService : IPrivacyPolicyApprovalService
	{
		private readonly IDynamicStorageManager<PersistableCommonData> _commonDataStorageManager;
		/// <summary>
		/// The message bus is used only by SaveApprovalStateAsync to announce approval changes.
		/// </summary>
		private readonly IMvxMessenger _messageBus;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="PrivacyPolicyApprovalService"/> class.
		/// </summary>
		/// <param name="commonDataStorageManager">Instance of a <see cref="IDynamicStorageManager{TStorageType}"/>.</param>
		/// <param name="messageBus"> Instance of an message bus.</param>
		public PrivacyPolicyApprovalService(IDynamicStorageManager<PersistableCommonData> commonDataStorageManager, IMvxMessenger messageBus)
		{
			Guard.NotNull(commonDataStorageManager, nameof(commonDataStorageManager));
			Guard.NotNull(messageBus, nameof(messageBus));

			_commonDataStorageManager = commonDataStorageManager;
			_messageBus = messageBus;
		}
		
		/// <inheritdoc />
		public async Task<bool> IsPrivacyPolicyApproved()
		{
			var persistableCommonDataEntries = await _commonDataStorageManager.GetAsync().ConfigureAwait(false);

			// No stored data means no approval yet, so this returns false.
			if (persistableCommonDataEntries is null)
				return false;
			
			var persistableCommonData = persistableCommonDataEntries.FirstOrDefault();
			if (persistableCommonData is null)
				return false;
			
			var commonData = persistableCommonData.ToInstance();

			// Later entries, if any, are never consulted.
			return commonData.IsPrivacyPolicyApproved;
		}

		/// <inheritdoc />
		public async Task SaveApprovalStateAsync(bool approved)
		{
			try
			{
				var persistableCommonDataEntries = await _commonDataStorageManager.GetAsync().ConfigureAwait(false);
				if (persistableCommonDataEntries is null)
				{
					var commonData = new CommonData();
					// A new CommonData sets only the approval flag, which leaves
					// WasPrivacyPopupShown at its default.
					commonData.IsPrivacyPolicyApproved = approved;
					
					await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonData)).ConfigureAwait(false);
					// Publishing follows the awaited write, so listeners get the message only
					// after the value is stored. If SetAsync throws, the catch block skips the
					// message.
					_messageBus.Publish(new PrivacyPolicyApprovalChangedMessage(this, approved));
					return;
				}
				
				var persistableCommonData = persistableCommonDataEntries.FirstOrDefault();
				if (persistableCommonData is null)
				{
					var commonData = new CommonData();
					commonData.IsPrivacyPolicyApproved = approved;
					
					await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonData)).ConfigureAwait(false);
					_messageBus.Publish(new PrivacyPolicyApprovalChangedMessage(this, approved));
					return;
				}
				
				// Updating the existing instance keeps its other fields, such as
				// WasPrivacyPopupShown and the missing-login setting.
				var commonDataInstance = persistableCommonData.ToInstance();
				commonDataInstance.IsPrivacyPolicyApproved = approved;
				
				await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonDataInstance)).ConfigureAwait(false);

				_messageBus.Publish(new PrivacyPolicyApprovalChangedMessage(this, approved));
			}
			catch (Exception ex)
			{
				// Errors are logged and swallowed, so callers cannot tell whether the approval was
				// saved or announced.
				Log.Debug(ex.Message);
			}
		}
		
		/// <inheritdoc />
		public async Task SavePrivacyPolicyHasBeenShown(bool popupHasBeenShown)
		{
			// This follows the same create-or-update steps as SaveApprovalStateAsync, but for the
			// popup-shown flag and without publishing any message.
			try
			{
				var persistableCommonDataEntries = await _commonDataStorageManager.GetAsync().ConfigureAwait(false);
				if (persistableCommonDataEntries is null)
				{
					var commonData = new CommonData();
					commonData.WasPrivacyPopupShown = popupHasBeenShown;
					
					await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonData)).ConfigureAwait(false);
					return;
				}
				
				var persistableCommonData = persistableCommonDataEntries.FirstOrDefault();
				if (persistableCommonData is null)
				{
					var commonData = new CommonData();
					commonData.WasPrivacyPopupShown = popupHasBeenShown;
					
					await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonData)).ConfigureAwait(false);
					return;
				}
				
				var commonDataInstance = persistableCommonData.ToInstance();
				commonDataInstance.WasPrivacyPopupShown = popupHasBeenShown;
				
				await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(commonDataInstance)).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				Log.Debug(ex.Message);
			}
		}

		/// <inheritdoc />
		public async Task<bool> ShouldShowPrivacyPolicyPopup()
		{
			var persistableCommonDataEntries = await _commonDataStorageManager.GetAsync().ConfigureAwait(false);

			// The default here is the opposite of IsPrivacyPolicyApproved: with nothing stored,
			// the popup should be shown.
			if (persistableCommonDataEntries is null)
				return true;
			
			var persistableCommonData = persistableCommonDataEntries.FirstOrDefault();
			if (persistableCommonData is null)
				return true;
			
			var commonData = persistableCommonData.ToInstance();

			// Returns true until a write stores WasPrivacyPopupShown as true.
			return commonData.WasPrivacyPopupShown == false;
		}
	}
}
