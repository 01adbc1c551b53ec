/*
 * Carries purchases and shared key information through a DataRecord. Backup appends every purchase
 * from the purchases service to Purchases, then every stored share, in its instance form, to
 * Shares. Restore adds each purchase back one at a time through the service, then converts all
 * shares and writes them with a single storage call.
 */
using Acr.UserDialogs;

using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;

using SAL.DynamicStorage;

using System.Linq;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Backup.Data
{
    public class PurchasesBackupDataAdapter : IBackupDataAdapter
    {
        private readonly IPurchasesService _purchasesService;
        private readonly IDynamicStorageManager<PersistableSharedKeyInformation> _dynamicStorageManager;


        public PurchasesBackupDataAdapter(
            IPurchasesService purchasesService,
            IDynamicStorageManager<PersistableSharedKeyInformation> dynamicStorageManager)
        {
            Guard.NotNull(purchasesService, nameof(purchasesService));

            _purchasesService = purchasesService;
            _dynamicStorageManager = dynamicStorageManager;
        }

        /// <summary>
        /// Purchases are read before shares, and both are appended, so entries already in the
        /// record are kept ahead of the new ones.
        /// </summary>
        public async Task BackupInto(DataRecord record, IProgressDialog dialog)
        {
            var p = await _purchasesService.GetPurchasesAsync()
                                           .ConfigureAwait(continueOnCapturedContext: false);
            foreach (var purchase in p)
            {
                record.Purchases.Add(purchase);
            }

            var shs = await _dynamicStorageManager.GetAsync()
                                                  .ConfigureAwait(continueOnCapturedContext: false);
            foreach (var sh in shs)
            {
                var shi = sh.ToInstance();
                record.Shares.Add(shi);
            }
        }

        public async Task RestoreFrom(DataRecord record, IProgressDialog dialog)
        {
            // Each add is awaited before the next starts, so purchases are added in record order.
            // The first failure stops the loop before the shares are written.
            foreach (var purchase in record.Purchases)
            {
                await _purchasesService.AddProductPurchaseAsync(purchase)
                                       .ConfigureAwait(continueOnCapturedContext: false);
            }

            // Converted in full and materialized before the single SetAsync call. An empty Shares
            // list passes an empty array.
            var shs = record.Shares.Select(PersistableSharedKeyInformation.ForInstance).ToArray();
            await _dynamicStorageManager.SetAsync(shs)
                                        .ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
