namespace Torvitec.BleApp.Core.Services
{
    using Torvitec.App.Core.Interfaces;
    using Torvitec.BleApp.Core.Models;

    using SAL.BlueConnect.API.Keys;

    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Manages the access keys held for an appliance. The Create methods return null instead of
    /// throwing when the appliance or key name is null, so callers must check the result.
    /// BlockKeyAsync removes the key from the known keys and the appliance only after blocking
    /// succeeds, so a failed block leaves the key in place. DeleteKey and DeleteKeysForDevice are
    /// synchronous and act only on AvailableKeys. KeysForDevice returns a read-only collection, so
    /// changes must go through these methods. For CreateNewUserKeyAsync, setting oneTimeKey to true
    /// limits the key to a single use.
    /// </summary>
    public interface IKeyChainService
    {
        /// <summary>
        /// Requests a new <see cref="AdminAccessKey"/> and insert it to the <see cref="IAppliance"/>.
        /// </summary>
        /// <param name="appliance">The appliance for which the keychain should be refreshed.</param>
        /// <param name="keyName">The name for the new key.</param>
        /// <returns>The new generated <see cref="AuthenticationKey"/>, or <see langword="null"/> if the appliance or the keyName is <see langword="null"/>.</returns>
        Task<AuthenticationKey> CreateNewAdminAccessKeyAsync(IAppliance appliance, KeyName keyName);

        /// <summary>
        /// Requests a new key and insert it to the <see cref="IAppliance"/>.
        /// </summary>
        /// <param name="appliance">The appliance for which the keychain should be refreshed.</param>
        /// <param name="keyName">The name for the new key.</param>
        /// <param name="validFrom">Starting date of the key validity.</param>
        /// <param name="validTo">End date of the key validity.</param>
        /// <param name="oneTimeKey">Defines if the key can be used only once.</param>
        /// <returns>The new generated <see cref="AuthenticationKey"/>, or <see langword="null"/> if the appliance or the keyName is <see langword="null"/>.</returns>
        Task<AuthenticationKey> CreateNewUserKeyAsync(IAppliance appliance, KeyName keyName, DateTime validFrom, DateTime validTo, bool oneTimeKey);

        /// <summary>
        /// Request a key to be blocked. If blocking succeeds, the key will be removed from the list of known keys
        /// and from the <see cref="IAppliance" />.
        /// </summary>
        /// <param name="appliance">The appliance for which the keychain should be refreshed.</param>
        /// <param name="key">The key to be blocked.</param>
        Task BlockKeyAsync(IAppliance appliance, AuthenticationKey key);

        /// <summary>
        /// Removes the key from the <see cref="IAppliance" /> (<see cref="IAppliance.AvailableKeys" />).
        /// </summary>
        /// <param name="appliance">The appliance for which the keychain should be refreshed.</param>
        /// <param name="key">The <see cref="AuthenticationKey" />, which should be removed.</param>
        void DeleteKey(IAppliance appliance, AuthenticationKey key);

        /// <summary>
        /// Removes all keys from the <see cref="IAppliance" /> (<see cref="IAppliance.AvailableKeys" />).
        /// </summary>
        /// <param name="appliance">The appliance for which the keychain should be refreshed.</param>
        void DeleteKeysForDevice(IAppliance appliance);

        /// <summary>
        /// Returns a collection of <see cref="AuthenticationKey"/>s for a certain <see cref="IAppliance"/>.
        /// </summary>
        /// <param name="appliance">The appliance for which the keys should be returned.</param>
        /// <returns>A read only collection of <see cref="AuthenticationKey"/>.</returns>
        IKeyCollection KeysForDevice(IAppliance appliance);
    }
}
