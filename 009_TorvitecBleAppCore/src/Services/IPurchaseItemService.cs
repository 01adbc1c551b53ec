/*
 * Returns all purchase items that passed validation, and retries the validation of a single item,
 * reporting the outcome as a PurchaseState.
 */
using Plugin.InAppBilling;
using Torvitec.BleApp.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Services
{
    public interface IPurchaseItemService
    {
        Task<List<PurchaseItem>> GetAllValidatedPurchaseItemsAsync();

        Task<PurchaseState> RetryPurchaseItemValidationAsync(PurchaseItem purchaseItem);
    }
}
