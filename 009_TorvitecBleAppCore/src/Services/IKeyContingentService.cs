/*
 * Works out the key contingent. It gives the total as an unsigned integer, an assembled summary,
 * and whether there is contingent available to share a given key. It also lists in-app billing
 * products and purchases one, and it inherits product id normalization.
 */
using Plugin.InAppBilling;
using Torvitec.BleApp.Core.KeyExchanging;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using SAL.BlueConnect.API.Keys;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Services
{
    public interface IKeyContingentService : IProductIdNormalizing
    {
        Task<uint> CalculateTotalContingentAsync();

        Task<KeyContingentSummary> AssembleKeyContingentSummaryAsync();

        Task<bool> IsContingentAvailableToShareKeyAsync(AuthenticationKey key);

        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync();

        Task PurchaseProductAsync(InAppBillingProduct product);
    }
}
