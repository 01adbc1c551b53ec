/*
 * Gathers device and app info, usage data and purchase items into one record whose ToString yields
 * its JSON form; adapters fill the get-only members, which exist from construction and are never
 * replaced.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Torvitec.BleApp.Core.Models;

namespace Torvitec.BleApp.Core.DataAnalysis.Data;

public class DataAnalysisRecord
{
    [JsonPropertyName("CommonInfo")]
    public CommonInfoRecord Info { get; } = new CommonInfoRecord();

    [JsonPropertyName("FormatVersion")]
    public int Version { get; set; } = 1;


    [JsonPropertyName("AppUsage")]
    public AppUsage AppUsage { get; } = new AppUsage();

    [JsonPropertyName("PurchaseItems")]
    public IList<PurchaseItem> PurchaseItems { get; } = new List<PurchaseItem>();

    public override string ToString()
    {
        string result = JsonSerializer.Serialize(this);

        return result;
    }
}
