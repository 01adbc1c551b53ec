/*
 * Holds everything one backup carries as a single JSON record: appliances, exported key strings,
 * key infos, purchases, shares and purchase items. Each list starts empty, so adapters can append
 * to it without null checks. Version defaults to 3 for every newly created record.
 */
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Models;

using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Torvitec.BleApp.Core.Backup.Data
{
	public class DataRecord
	{
        [JsonPropertyName("version")]
        public int Version { get; set; } = 3;

		[JsonPropertyName("appliances")]
		public IList<IAppliance> Appliances { get; set; } = new List<IAppliance>();

		[JsonPropertyName("keys")]
		public IList<string> Keys { get; set; } = new List<string>();

		[JsonPropertyName("keyinfos")]
		public IList<IKeyInfo> KeyInfos { get; set; } = new List<IKeyInfo>();


		[JsonPropertyName("purchases")]
		public IList<ContingentPurchase> Purchases { get; set; } = new List<ContingentPurchase>();

		[JsonPropertyName("shares")]
		public IList<SharedKeyInformation> Shares { get; set; } = new List<SharedKeyInformation>();

		[JsonPropertyName("purchaseitems")]
		public IList<PurchaseItem> PurchaseItems { get; set; } = new List<PurchaseItem>();


        /// <summary>
        /// Serializes the whole record with default serializer options, under the lower-case names
        /// set by the JsonPropertyName attributes.
        /// </summary>
        public override string ToString()
        {
            return JsonSerializer.Serialize(this);
        }
    }
}
