/*
 * Copies every persisted purchase item into a data analysis record: SaveDataIntoRecordAsync loads
 * them from the dynamic storage manager, converts each to its model with ToInstance and appends it
 * to record.PurchaseItems.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.Core;
using SAL.DynamicStorage;

namespace Torvitec.BleApp.Core.DataAnalysis.Data;

public class PurchaseItemDataAnalysisRecordAdapter : IDataAnalysisRecordAdapter
{
    private readonly IDynamicStorageManager<PersistablePurchaseItem> _dynamicStorageManager;

    public PurchaseItemDataAnalysisRecordAdapter(
        IDynamicStorageManager<PersistablePurchaseItem> dynamicStorageManager)
    {
        Guard.NotNull(dynamicStorageManager, nameof(dynamicStorageManager));
        _dynamicStorageManager = dynamicStorageManager;
    }

    public async Task SaveDataIntoRecordAsync(DataAnalysisRecord record, IProgressDialog dialog)
    {
        var items = await _dynamicStorageManager.GetAsync().ConfigureAwait(false);

        // Items are appended without clearing, so a second call on the same record adds them
        // again.
        foreach (var item in items)
        {
            var purchaseItem = item.ToInstance();
            record.PurchaseItems.Add(purchaseItem);
        }
    }
}
