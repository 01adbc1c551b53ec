using System;

namespace Torvitec.App.Core.Services
{
    /// <inheritdoc />
    public class AlwaysAvailableBluetoothLowEnergyAvailabilityService : IBluetoothLowEnergyAvailabilityService
    {
        /// <inheritdoc />
        public bool IsAvailable => true;

        /// <inheritdoc />
        public bool IsEnabled => true;

        /// <inheritdoc />
        public bool RequiresLocationServices => false;

        /// <inheritdoc />
        public event EventHandler StateChanged;

        /// <inheritdoc />
        public bool BluetoothPermissionsGranted => true;
    }
}
