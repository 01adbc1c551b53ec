/*
 * Carries the identifying properties of a connected product for analytics events, combining its
 * class byte and id byte into one hex string in DeviceClass.
 */
using AmplitudeLibrary.Api;
using UTIL.Extensions;

namespace Torvitec.BleApp.Core.DataAnalysis.Data;

public struct OperatorProperties : IOperatorEventProperties
{
    public string SerialNumber { get; set; }
    public ProductType Type { get; set; }
    public string DeviceClass { get; set; }

    public DeviceClassType DeviceClassType { get; set; }

    public OperatorProperties(string serialNumber, AmplitudeLibrary.Api.ProductType type, byte productClass,
        byte productId,
        DeviceClassType deviceClass)
    {
        SerialNumber = serialNumber;
        Type = type;
        // The class byte comes first, then the id byte.
        DeviceClass = new[] { productClass, productId }.ToHexString();
        DeviceClassType = deviceClass;
    }
}
