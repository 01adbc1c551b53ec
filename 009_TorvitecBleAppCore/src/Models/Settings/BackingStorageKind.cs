using System;


namespace Torvitec.BleApp.Core.Models.Settings
{
    /// <summary>
    /// Flags: Device | Model is 3, meaning both storages; None is 0.
    /// </summary>
    [Flags]
    public enum BackingStorageKind
    {
        None = 0,

        /// <summary>
        ///     The backing storage is the device.
        /// </summary>
        Device = 1,

        /// <summary>
        ///     The backing storage is the model (which maybe syncs with a remote api).
        /// </summary>
        Model = 1 << 1,
    }
}
