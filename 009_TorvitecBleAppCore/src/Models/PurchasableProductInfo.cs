/*
 * Immutable description of a purchasable product and the key contingent it adds, with a conversion
 * to the billing plugin's InAppBillingProduct.
 */
using System;
using Torvitec.Core;
using Plugin.InAppBilling;

namespace Torvitec.BleApp.Core.Models
{
	public class PurchasableProductInfo
	{
		public string ProductId { get; }
		public uint KeyContingent { get; }
		public string Name { get; }
		public string Description { get; }
		public string LocalizedPrice { get; }

        public PurchasableProductInfo(string productId, uint keyContingent, string name, string description, string localizedPrice)
		{
			Guard.NotNull(productId, nameof(productId));
			// The lower bound is inclusive and the upper bound exclusive, so every uint except
			// UInt32.MaxValue is accepted, zero included.
			Guard.InRange(keyContingent, nameof(keyContingent), 0u, UInt32.MaxValue, inclusiveUpperBounds: false);
			Guard.NotNull(name, nameof(name));
			Guard.NotNull(description, nameof(description));
			Guard.NotNull(localizedPrice, nameof(localizedPrice));

			ProductId = productId;
			KeyContingent = keyContingent;
			Name = name;
			Description = description;
			LocalizedPrice = localizedPrice;
		}

		public override string ToString()
		{
			// For example, "sku1 Basic adds key contingent of 5".
			return $"{ProductId} {Name} adds key contingent of {KeyContingent}";
		}

		/// <summary>
		/// KeyContingent has no counterpart in InAppBillingProduct and is dropped here.
		/// </summary>
		public InAppBillingProduct ToInAppBillingProduct()
        {
			return new InAppBillingProduct
			{
				ProductId = this.ProductId,
				Name = this.Name,
				Description = this.Description,
				LocalizedPrice = this.LocalizedPrice,
			};
		}
    }
}
