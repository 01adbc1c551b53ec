/*
 * Records in-app purchases as contingent purchases in dynamic storage, consumes them through
 * Plugin.InAppBilling, and derives a key count from what is stored. AddToKeyContingent is the main
 * path: it returns early for a purchase already present, checks the product against the configured
 * billing products, stores the contingent purchase, consumes it with the store unless billing is
 * simulated, and then publishes KeyContingentChangedMessage and SignificantDataChangeMessage. A
 * failed consume is recorded in a second storage as a purchase item with state FailedToConsume.
 * Product ids are compared after platform-dependent case normalization.
 */
using Torvitec.App.Core.Services.Permissions;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using Plugin.InAppBilling;
using SAL.DynamicStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Services
{
	/// <summary>
	/// Implementation for the purchase service in the application.
	/// </summary>
	public class PurchasesService : IPurchasesService, IProductIdNormalizing
	{
		private readonly Torvitec.BleApp.Core.Configurations.IApplicationConfiguration _applicationConfiguration;

		private readonly MvvmCross.Plugin.Messenger.IMvxMessenger _messageBus;

		/// <summary>
		/// Contingent purchases; GetPurchasesAsync, the key count and reconsumption all read from
		/// this store.
		/// </summary>
		private readonly SAL.DynamicStorage.IDynamicStorageManager<Torvitec.BleApp.Core.Models.Persistance.PersistableContingentPurchase> _storage;

		private readonly Torvitec.App.Core.Services.IEssentialsDeviceInfoService _deviceInfo;

		private readonly Plugin.InAppBilling.IInAppBilling _inAppBilling;

		/// <summary>
		/// Purchase items; written only to record a FailedToConsume state.
		/// </summary>
		private readonly SAL.DynamicStorage.IDynamicStorageManager<Torvitec.BleApp.Core.Models.Persistance.PersistablePurchaseItem> _purchaseStorage;

		public PurchasesService(Torvitec.BleApp.Core.Configurations.IApplicationConfiguration applicationConfiguration,
				Torvitec.App.Core.Services.IEssentialsDeviceInfoService deviceInfo,
				SAL.DynamicStorage.IDynamicStorageManager<Torvitec.BleApp.Core.Models.Persistance.PersistableContingentPurchase> storage,
				SAL.DynamicStorage.IDynamicStorageManager<Torvitec.BleApp.Core.Models.Persistance.PersistablePurchaseItem> purchaseStorage,
				Plugin.InAppBilling.IInAppBilling inAppBilling,
				MvvmCross.Plugin.Messenger.IMvxMessenger messageBus)
		{
			Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
			Guard.NotNull(deviceInfo, nameof(deviceInfo));
			Guard.NotNull(storage, nameof(storage));
			Guard.NotNull(purchaseStorage, nameof(purchaseStorage));
			Guard.NotNull(messageBus, nameof(messageBus));
			Guard.NotNull(inAppBilling, nameof(inAppBilling));

			_messageBus = messageBus;
			_applicationConfiguration = applicationConfiguration;
			_deviceInfo = deviceInfo;
			_storage = storage;
			_inAppBilling = inAppBilling;
			_purchaseStorage = purchaseStorage;
		}

		/// <summary>
		/// Throws InvalidOperationException unless a configured billing product matches
		/// ProductSkuId after both ids are normalized. It then copies id, SKU, order id and token
		/// into a ContingentPurchase and stores it through the public overload.
		/// </summary>
		private Task<Torvitec.BleApp.Core.Models.ContingentPurchase> AddProductPurchaseAsync(Torvitec.BleApp.Core.Models.PurchaseItem purchaseItem)
		{
			Guard.NotNull(purchaseItem, nameof(purchaseItem));
			Guard.That<InvalidOperationException>(_applicationConfiguration.InAppBillingProducts.FirstOrDefault(p => NormalizeProductId(p.ProductId) == NormalizeProductId(purchaseItem.ProductSkuId)) != null,
			    $"Unable to find a product with id {purchaseItem.ProductSkuId} for the given purchase");

			Torvitec.BleApp.Core.Models.ContingentPurchase purchase = new Torvitec.BleApp.Core.Models.ContingentPurchase(purchaseItem.Id, purchaseItem.ProductSkuId, purchaseItem.PurchaseOrderId, purchaseItem.Token);

			return AddProductPurchaseAsync(purchase);
		}

		/// <summary>
		/// Stores the persistable form and returns the same instance it was given.
		/// </summary>
		public async Task<Torvitec.BleApp.Core.Models.ContingentPurchase> AddProductPurchaseAsync(Torvitec.BleApp.Core.Models.ContingentPurchase purchase)
		{
			Guard.NotNull(purchase, nameof(purchase));

			PersistableContingentPurchase persistablePurchase = PersistableContingentPurchase.ForInstance(purchase);
			await _storage.SetAsync(persistablePurchase)
				.ConfigureAwait(false);

			return purchase;
		}

		public async Task AddToKeyContingent(Torvitec.BleApp.Core.Models.PurchaseItem purchaseItem)
		{
			Guard.NotNull(purchaseItem, nameof(purchaseItem));

			// When the purchase is already present, nothing is stored or consumed and no message
			// is published.
			if (await PurchaseAlreadyAddedToKeyContingent(purchaseItem))
			{
				return;
			}
			Torvitec.BleApp.Core.Models.ContingentPurchase purchaseEntity = await AddProductPurchaseAsync(purchaseItem)
				.ConfigureAwait(false);

			// In simulated billing the store is never contacted, and the flow goes straight to the
			// messages below.
			if (!_applicationConfiguration.SimulateInAppBilling)
			{
				try
				{
					// A purchase without a token, or a consume call that returns no task, is kept
					// stored but never consumed.
					if (purchaseItem.Token != null)
					{
						Task<bool> consumeTask = this._inAppBilling.ConsumePurchaseAsync(purchaseItem.ProductSkuId, purchaseItem.Token);
						if (consumeTask != null)
						{
							// A false result keeps the contingent purchase stored and only marks
							// the item FailedToConsume; both success messages are still published
							// afterwards.
							if (!await consumeTask.ConfigureAwait(false))
							{
								purchaseItem.State = Plugin.InAppBilling.PurchaseState.FailedToConsume;
								await _purchaseStorage.SetAsync(Torvitec.BleApp.Core.Models.Persistance.PersistablePurchaseItem.ForInstance(purchaseItem))
								.ConfigureAwait(false);
							}

						}
					}
				}
				catch (InAppBillingPurchaseException purchaseException)
				{
                    _ = purchaseException;
					// On a billing exception the contingent entry is removed so it no longer
					// counts, the item is saved as FailedToConsume, only
					// SignificantDataChangeMessage is sent, and the exception is rethrown with its
					// stack intact. Other exception types propagate without this handling.
					await RemoveProductPurchaseAsync(purchaseEntity)
					   .ConfigureAwait(false);
					purchaseItem.State = Plugin.InAppBilling.PurchaseState.FailedToConsume;
					await _purchaseStorage.SetAsync(Torvitec.BleApp.Core.Models.Persistance.PersistablePurchaseItem.ForInstance(purchaseItem))
					.ConfigureAwait(false);
					this._messageBus.Publish(new Torvitec.BleApp.Core.Messages.SignificantDataChangeMessage(this, purchaseItem.ToInAppBillingPurchase()));
					throw;
				}
			}

			// Notify the app
			this._messageBus.Publish(new Torvitec.BleApp.Core.Messages.KeyContingentChangedMessage(this));
			// Notify the app
			this._messageBus.Publish(new Torvitec.BleApp.Core.Messages.SignificantDataChangeMessage(this, purchaseItem.ToInAppBillingPurchase()));
		}

		/// <summary>
		/// Returns the storage task directly, so the caller's await observes both its completion
		/// and any exception.
		/// </summary>
		public Task RemoveProductPurchaseAsync(Torvitec.BleApp.Core.Models.ContingentPurchase purchase)
		{
			Guard.NotNull(purchase, nameof(purchase));

			PersistableContingentPurchase persistablePurchase = PersistableContingentPurchase.ForInstance(purchase);
			return _storage.RemoveAsync(persistablePurchase);
		}

		public async Task<IList<Torvitec.BleApp.Core.Models.ContingentPurchase>> GetPurchasesAsync()
		{
			return (from p in await _storage.GetAsync()
										.ConfigureAwait(false)
					select p.ToInstance())
				.ToList();
		}

		/// <summary>
		/// Counts five keys for each purchase whose product id contains "skm" in any case and one
		/// key for every other purchase; for example, purchases "SKM_A", "x1" and "x2" give 5 + 1 +
		/// 1 = 7.
		/// </summary>
		public async Task<uint> GetCountOfAllPurchasedKeys()
		{
			uint res = 0;
			IList<Torvitec.BleApp.Core.Models.ContingentPurchase> purchases = await GetPurchasesAsync()
									  .ConfigureAwait(false);
			foreach (Torvitec.BleApp.Core.Models.ContingentPurchase purchase in purchases)
			{
				if (purchase.ProductId.ToLower().Contains("skm"))
				{
					res += 5;
				}
				else
				{
					++res;
				}
			}

			return res;
		}

		/// <summary>
		/// On Android the id is lower-cased, on every other platform upper-cased, with invariant
		/// culture; for example "Key_Pack" becomes "key_pack" or "KEY_PACK".
		/// </summary>
		public string NormalizeProductId(string id)
		{
			if (this._deviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android)
			{
				return id.ToLowerInvariant();
			}

			return id.ToUpperInvariant();
		}

		/// <summary>
		/// Starts one consume call for each stored purchase that has a proof and awaits them all
		/// together. Failures in that step are swallowed, so ReconsumeNotAcknowledgedPurchases
		/// still runs, and its own failures are swallowed as well.
		/// </summary>
		public async Task ReconsumePurchablesAsync()
		{
			IList<Torvitec.BleApp.Core.Models.ContingentPurchase> allPurchases = await GetPurchasesAsync()
														 .ConfigureAwait(false);
			List<Task> purchaseTasks = new List<Task>();
			foreach (Torvitec.BleApp.Core.Models.ContingentPurchase purchaseItem in allPurchases)
			{
				if (purchaseItem.Proof != null)
				{
					purchaseTasks.Add(this._inAppBilling.ConsumePurchaseAsync(purchaseItem.ProductId, purchaseItem.Proof));
				}
			}

			try
			{
				await Task.WhenAll(purchaseTasks.ToArray())
				   .ConfigureAwait(false);
			}
			catch (Exception)
			{
			}
			try
			{
				await this._inAppBilling.ReconsumeNotAcknowledgedPurchases()
						.ConfigureAwait(false);
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// A null item counts as already added. Otherwise GetAsync is awaited and its result
		/// discarded, and then the contingent storage is asked whether it holds the row id of the
		/// item's persistable form.
		/// </summary>
		private async Task<bool> PurchaseAlreadyAddedToKeyContingent(Torvitec.BleApp.Core.Models.PurchaseItem purchaseItem)
		{
			if (purchaseItem == null)
			{
				return true;
			}

			Torvitec.BleApp.Core.Models.Persistance.PersistablePurchaseItem persistablePurchase = Torvitec.BleApp.Core.Models.Persistance.PersistablePurchaseItem.ForInstance(purchaseItem);
			await this._storage.GetAsync();
			return this._storage.HasRowId(persistablePurchase.RowID);
		}
	}
}
