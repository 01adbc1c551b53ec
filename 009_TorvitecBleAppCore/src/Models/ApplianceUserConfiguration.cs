using System;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models.DiagnosticModels;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// User settings of an appliance; the subclass stands for the kind of device.
    /// </summary>
    public abstract class ApplianceUserConfiguration : IApplianceUserConfiguration
    {
        protected ApplianceUserConfiguration(DiagnosticsDataSetModel diagnosticsData)
        {
            DiagnosticsDataSetModel = diagnosticsData;
        }

        public bool SendNotifications { get; set; }

        public bool VibrateOnNotification { get; set; }

        public DiagnosticsDataSetModel DiagnosticsDataSetModel { get; set; }

        public abstract Product GetAccordingProductType();

        /// <summary>
        /// The configuration for a taught device, by its kind.
        /// </summary>
        public static ApplianceUserConfiguration ForDevice(IDevice device) => ForDeviceKind(device.GetKindOfDevice());

        public static ApplianceUserConfiguration ForDeviceKind(DeviceKind deviceKind) => deviceKind switch
        {
            DeviceKind.HETSBT => new HetsbtApplianceUserConfiguration(),
            DeviceKind.SupraMatic4 => new SupraMatic4ApplianceUserConfiguration(),
            DeviceKind.SilentDrive2 => new SilentDrive2ApplianceUserConfiguration(),
            _ => new RollMatic2ApplianceUserConfiguration(),
        };
    }

    public static class ApplianceExtensions
    {
        /// <summary>
        /// The kind of device an appliance stands for, from its configuration.
        /// </summary>
        public static DeviceKind GetKind(this IAppliance appliance) => appliance.UserConfiguration switch
        {
            HetsbtApplianceUserConfiguration => DeviceKind.HETSBT,
            SupraMatic4ApplianceUserConfiguration => DeviceKind.SupraMatic4,
            SilentDrive2ApplianceUserConfiguration => DeviceKind.SilentDrive2,
            _ => DeviceKind.RollMatic2,
        };
    }
}
