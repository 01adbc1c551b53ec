/*
 * Moves stored purchase items between dynamic storage and a DataRecord. Backup reads every
 * persisted item and appends its instance form to PurchaseItems. Restore converts the record's
 * items back and writes them with one SetAsync call.
 */
using Acr.UserDialogs;

using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.Core;

using SAL.DynamicStorage;

using System.Linq;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Backup.Data
{
    public class PurchaseItemBackupDataAdapter : IBackupDataAdapter
    {
        private readonly IDynamicStorageManager<PersistablePurchaseItem> _dynamicStorageManager;


        public PurchaseItemBackupDataAdapter(IDynamicStorageManager<PersistablePurchaseItem> dynamicStorageManager)
        {
            Guard.NotNull(dynamicStorageManager, nameof(dynamicStorageManager));

            _dynamicStorageManager = dynamicStorageManager;
        }

        public async Task BackupInto(DataRecord record, IProgressDialog dialog)
        {
            var pis = await _dynamicStorageManager.GetAsync()
                                                  .ConfigureAwait(continueOnCapturedContext: false);
            // Items are appended, so entries already in the record stay ahead of them.
            foreach (var pi in pis)
            {
                var instance = pi.ToInstance();
                record.PurchaseItems.Add(instance);
            }
        }
        public async Task RestoreFrom(DataRecord record, IProgressDialog dialog = null)
        {
            // Converts every item with ForInstance and materializes the result into an array
            // before the single SetAsync call. An empty PurchaseItems list passes an empty array.
            var pis = record.PurchaseItems.Select(PersistablePurchaseItem.ForInstance).ToArray();
            await _dynamicStorageManager.SetAsync(pis)
                                        .ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
