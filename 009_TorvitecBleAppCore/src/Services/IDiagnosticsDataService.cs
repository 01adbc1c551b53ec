namespace Torvitec.BleApp.Core.Services
{
    using Torvitec.App.Core.Interfaces;
    using Torvitec.BleApp.Core.Models.DiagnosticData;

    using SAL.BlueConnect.API.Devices;

    using System.Threading.Tasks;

    /// <summary>
    /// Reads diagnostics from an appliance. Both Refresh methods build a new result from scratch
    /// through device requests rather than updating an existing one, so each call repeats all
    /// requests. GetSoftwareVersions returns nothing and updates the current data set instead.
    /// </summary>
    public interface IDiagnosticsDataService
    {
        /// <summary>
        /// Initializes a new <see cref="DiagnosticsDataSet" /> from scratch for an <see cref="IAppliance" />
        /// by XML requests.
        /// </summary>
        /// <param name="appliance">The <see cref="IAppliance" /> for which a new <see cref="IDiagnosticsDataSet" />
        /// should be initialized.</param>
        Task<DiagnosticsDataSet> RefreshDiagnosticsDataSet(IAppliance appliance);

        /// <summary>
        /// Initializes a new <see cref="DeviceLog" /> from scratch for an <see cref="IAppliance" />
        /// by XML requests.
        /// </summary>
        /// <param name="appliance">The <see cref="IAppliance" /> for which a new <see cref="DeviceLog"/>
        /// should be initialized.</param>
        Task<DeviceLog> RefreshDeviceLog(IAppliance appliance);

        /// <summary>
        /// Fetch current SoftwareVersions and update current <see cref="DiagnosticsDataSet" />
        /// (MainBoard, UIBoard, HomeSkin and/or Shell).
        /// </summary>
        Task GetSoftwareVersions(IAppliance appliance);
    }
}
