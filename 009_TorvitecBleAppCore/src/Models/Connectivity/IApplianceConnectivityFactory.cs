namespace Torvitec.BleApp.Core.Models.Connectivity
{
    using Torvitec.App.Core.Interfaces;

    /// <summary>
    /// Creates connectivity for one appliance. The result is IDisposable, so the caller must
    /// dispose it when done.
    /// </summary>
    public interface IApplianceConnectivityFactory
    {
        /// <summary>
        /// Create an instance of <see cref="IApplianceConnectivity"/> for an appliance.
        /// </summary>
        /// <param name="appliance">The <see cref="IAppliance"/> for which <see cref="DeviceConnectionCoordinator"/> should be created.</param>
        /// <returns>Instance of<see cref="IApplianceConnectivity"/> for an appliance.</returns>
        IApplianceConnectivity CreateConnectivityForAppliance(IAppliance appliance);
    }
}
