/*
 * Holds settable static QR code contents for the scan simulation. Each starts with "mock:"
 * followed by two colon-separated parts, and any of them can be replaced at runtime.
 */
namespace Torvitec.BleApp.Core.Simulation
{
    public static class SimulationData
    {
        public static string QRCodeContentWELTARIO { get; set; } = "mock:weltario:bestcase";
        public static string QRCodeContentSupraMatic4 { get; set; } = "mock:supramatic:bestcase";
        public static string QRCodeContentSupraMatic4V2 { get; set; } = "mock:supramatic4v2:bestcase";
        public static string QRCodeContentRollMatic2 { get; set; } = "mock:rollmatic2:bestcase";
        public static string QRCodeContentSilentDrive2 { get; set; } = "mock:silentdrive2:bestcase";
        public static string QRCodeContentNeverConnecting { get; set; } = "mock:supramatic:neverconnecting";
    }
}
