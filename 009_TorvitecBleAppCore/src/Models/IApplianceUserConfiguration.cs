namespace Torvitec.BleApp.Core.Models
{
    using JetBrains.Annotations;
    using SAL.BlueConnect.API.Devices;
    using SAL.BlueConnect.API.Devices.Info;
    using SAL.BlueConnect.API.Models;

    /// <summary>
    /// Custom user configurations for appliance which are only valid for the 
    /// current running 
    /// </summary>
    public interface IApplianceUserConfiguration
    {
        /// <summary>
        /// Gets or sets a value indicating whether [send notifications].
        /// </summary>
        /// <value><c>true</c> if [send notifications]; otherwise, <c>false</c>.</value>
        bool SendNotifications { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [vibrate on notification].
        /// </summary>
        /// <value><c>true</c> if [vibrate on notification]; otherwise, <c>false</c>.</value>
        bool VibrateOnNotification { get; set; }

        /// <summary>
        /// Gets or sets the The state representation of the related appliance device.
        /// </summary>
        /// <value>
        /// The state representation of the <see cref="IAppliance"/> device.
        /// </value>
        DiagnosticsDataSetModel DiagnosticsDataSetModel { get; set; }

        /// <summary>
        /// Get the according product type from FunctionRespone where the groups seperate
        /// the different product bit type. It will return the <see cref="ProductType"/> where the
        /// order goes as follows:
        /// 1. ProductType
        /// 2. SubProductType
        /// 3. VersionProductType
        /// </summary>
        /// <returns></returns>
        [PublicAPI]
        Product GetAccordingProductType();
    }
}
