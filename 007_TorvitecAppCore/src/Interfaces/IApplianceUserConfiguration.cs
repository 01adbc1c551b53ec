/*
 * Per-appliance user settings for notifications and vibration, holding a diagnostics data set and
 * mapping the configuration to a product type.
 */
using Torvitec.App.Core.Models.DiagnosticModels;
using SAL.BlueConnect.API.Devices.Info;

namespace Torvitec.App.Core.Interfaces
{
    public interface IApplianceUserConfiguration
    {
        bool SendNotifications { get; set; }
        bool VibrateOnNotification { get; set; }
        DiagnosticsDataSetModel DiagnosticsDataSetModel { get; set; }
        Product GetAccordingProductType();
    }
}
