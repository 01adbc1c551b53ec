/*
 * Stores contingent purchases: it adds, removes and lists them, and credits a purchase item to the
 * key contingent. It also reconsumes purchasables, counts all purchased keys as an unsigned
 * integer, and inherits product id normalization.
 */
using Torvitec.BleApp.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Services
{
    public interface IPurchasesService : IProductIdNormalizing
    {
        Task<ContingentPurchase> AddProductPurchaseAsync(ContingentPurchase purchase);

        Task RemoveProductPurchaseAsync(ContingentPurchase purchase);

        Task<IList<ContingentPurchase>> GetPurchasesAsync();

        Task AddToKeyContingent(PurchaseItem purchaseItem);

        Task ReconsumePurchablesAsync();

        Task<uint> GetCountOfAllPurchasedKeys();
    }
}
