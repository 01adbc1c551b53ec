/*
 * Pairs an authentication key with its appliance and key info, which may be null, and classifies
 * the key as root access or user key.
 */
using Torvitec.App.Core.Interfaces;
using Torvitec.Core;
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.Models
{
    public class ImportedKey
    {
        public IAppliance Appliance { get; }
        public AuthenticationKey Key { get; }
        public bool IsRootAccessKey
        {
            // Exact type match: a subclass of RootAccessKey would count as a user key.
            get { return Key?.GetType() == typeof(RootAccessKey); }
        }
        public bool IsUserKey => !IsRootAccessKey;
        public IKeyInfo KeyInfo { get; }

        public ImportedKey(IAppliance appliance, AuthenticationKey key, IKeyInfo keyInfo)
        {
            Guard.NotNull(appliance, nameof(appliance));
            Guard.NotNull(key, nameof(key));

            Appliance = appliance;
            Key = key;
            KeyInfo = keyInfo;
        }
    }
}
