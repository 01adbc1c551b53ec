namespace Torvitec.BleApp.Core.Services
{
    using Torvitec.App.Core.Interfaces;
    using Torvitec.BleApp.Core.Models.Settings;

    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Reads and writes the settings and the clock of an appliance. Settings travel as a map from a
    /// byte identifier to a sorted set of short values, the same shape IDeviceSettings reads and
    /// writes. ReadSettings without a PropertyBundle reads every current setting. Check
    /// CanWriteSettingsFor before calling WriteSettings. SetDeviceTime sends the phone's local
    /// time, not UTC.
    /// </summary>
    public interface IApplianceSettingsService
    {
        /// <summary>
        /// Reads all current settings values from device.
        /// </summary>
        /// <param name="appliance">The <see cref="IAppliance"/> for settings.</param>
        /// <param name="selectedProperties">An optional collection of device settings properties to read.</param>
        /// <returns>
        /// Collection of <see cref="SortedDictionary{TKey,TValue}"/> containing the current values
        /// for every <see cref="ApplianceSettingSkinState"/> present.
        /// </returns>
        Task<SortedDictionary<byte, SortedSet<short>>> ReadSettings(IAppliance appliance, PropertyBundle selectedProperties = null);

        /// <summary>
        /// Writes the collection of <see cref="ApplianceSettingSkinState"/> to the appliance.
        /// </summary>
        /// <param name="appliance">The <see cref="IAppliance"/> for settings.</param>
        /// <param name="settings">Collection of <see cref="SortedDictionary{TKey,TValue}"/> containing the
        /// <see cref="ApplianceSettingSkinState"/> to write.</param>
        Task WriteSettings(IAppliance appliance, SortedDictionary<byte, SortedSet<short>> settings);

        /// <summary>
        /// Sets the current local system <see cref="DateTime"/> on the given appliance.
        /// </summary>
        Task SetDeviceTime(IAppliance appliance);

        /// <summary>
        /// Gets the current active <see cref="DateTime"/> on the given appliance.
        /// </summary>
        Task<DateTime> GetDeviceTime(IAppliance appliance);

        /// <summary>
        /// Indicates whether or not the <see cref="IAppliance"/> have to support support writing settings.
        /// </summary>
        /// <param name="appliance">The <see cref="IAppliance"/> for settings.</param>
        /// <returns><see langword="true" />, if the <see cref="IAppliance"/> can write settings.</returns>
        bool CanWriteSettingsFor(IAppliance appliance);
    }
}
