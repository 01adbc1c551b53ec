/*
 * Navigation argument pairing an appliance with the type of key to create for it; Guard checks
 * both before they are stored.
 */
using Torvitec.App.Core.Interfaces;
using Torvitec.Core;
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.Models.ViewModelParameters
{
    /// <summary>
    /// Parameter structure for passing navigation arguments
    /// </summary>
    public class KeyCreationParameter
    {
        public IAppliance Appliance { get; }
        public KeyType KeyType { get; }

        public KeyCreationParameter(IAppliance appliance, KeyType keyType)
        {
            Guard.NotNull(appliance, nameof(appliance));
            Guard.NotNull(keyType, nameof(keyType));
            this.Appliance = appliance;
            this.KeyType = keyType;
        }
    }
}
