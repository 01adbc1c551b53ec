namespace Torvitec.BleApp.Core.Services
{
    using Torvitec.App.Core.Interfaces;
    using Torvitec.BleApp.Core.Models;

    using SAL.BlueConnect.API.Keys;

    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Local metadata kept for keys, separate from the keys themselves. Infos are built only for
    /// the keys passed in, so keys left out of keyCollection get no entry. Appliances are
    /// identified by their Guid in some methods and by the IAppliance in others.
    /// PersistKeyInfoAsync upserts, so saving the same info twice leaves one entry. Key infos and
    /// shared key information are loaded and deleted through separate methods, so removing a key
    /// needs both delete calls to leave no stale record. DeleteSharedKeyInformationForKeys removes
    /// the entries for a whole collection in one call.
    /// </summary>
    public interface IKeyStorageService
    {
        /// <summary>
        /// Loads all <see cref="IKeyInfo" />s available for storage for one <see cref="IAppliance" />.
        /// </summary>
        /// <param name="applianceId">The <see cref="Guid"/> of the appliance whose key infos should be loaded.</param>
        /// <param name="keyCollection">The base collection of <see cref="AuthenticationKey"/>s used to construct the <see cref="IKeyInfo"/>s.</param>
        /// <exception cref="ArgumentNullException">Thrown if the <paramref name="keyCollection"/> is <see langword="null"/>.</exception>
        /// <returns>The collection of <see cref="IKeyInfo"/>s.</returns>
        IReadOnlyList<IKeyInfo> LoadInfosForKeys(Guid applianceId, IEnumerable<AuthenticationKey> keyCollection);

        /// <summary>
        /// Upserts the <see cref="IKeyInfo"/> into the repository.
        /// </summary>
        /// <param name="keyInfo">The <see cref="IKeyInfo"/> that should be persisted.</param>
        /// <exception cref="ArgumentNullException">Thrown if the <paramref name="keyInfo"/> is <see langword="null"/>.</exception>
        Task PersistKeyInfoAsync(IKeyInfo keyInfo);

        /// <summary>
        /// Renames the key to the desired name.
        /// </summary>
        /// <param name="appliance">The <see cref="IAppliance"/> the key is stored on.</param>
        /// <param name="key">The <see cref="AuthenticationKey"/> which will be renamed.</param>
        /// <param name="newName">The <see cref="KeyName"/> the key will be renamed to.</param>
        Task RenameKeyAsync(IAppliance appliance, AuthenticationKey key, KeyName newName);

        /// <summary>
        /// Deletes the <see cref="IKeyInfo"/> for a given <see cref="AuthenticationKey"/> and
        /// <see cref="IAppliance"/>.
        /// </summary>
        /// <param name="appliance">The <see cref="IAppliance"/> the key is stored on.</param>
        /// <param name="key">The <see cref="AuthenticationKey"/> for which the <see cref="IKeyInfo"/> should be deleted.</param>
        void DeleteKeyInfo(IAppliance appliance, AuthenticationKey key);

        /// <summary>
        /// Loads all <see cref="SharedKeyInformation"/>s available for storage for one <see cref="IAppliance"/>.
        /// </summary>
        /// <param name="applianceId">The <see cref="Guid"/> of the <see cref="IAppliance"/> whose <see cref="SharedKeyInformation"/>s should be loaded.</param>
        /// <param name="keyCollection">The base collection of <see cref="AuthenticationKey"/>s used to construct the <see cref="SharedKeyInformation"/>s.</param>
        /// <exception cref="ArgumentNullException">Thrown if the <paramref name="keyCollection"/> is <see langword="null"/>.</exception>
        /// <returns>The collection of <see cref="SharedKeyInformation"/>s.</returns>
        IReadOnlyList<SharedKeyInformation> LoadSharedKeyInformationForKeys(Guid applianceId, IEnumerable<AuthenticationKey> keyCollection);

        /// <summary>
        /// Deletes the <see cref="SharedKeyInformation"/> for a given <see cref="AuthenticationKey"/> and
        /// <see cref="IAppliance"/>.
        /// </summary>
        /// <param name="applianceId">The <see cref="Guid"/> of the <see cref="IAppliance"/> the key is stored for.</param>
        /// <param name="key">The <see cref="AuthenticationKey"/> for which the <see cref="SharedKeyInformation"/> should be deleted.</param>
        void DeleteSharedKeyInformationForKey(Guid applianceId, AuthenticationKey key);

        /// <summary>
        /// Deletes the <see cref="SharedKeyInformation"/> for multiple given <see cref="AuthenticationKey"/>s and
        /// <see cref="IAppliance"/>.
        /// </summary>
        /// <param name="applianceId">The <see cref="Guid"/> of the <see cref="IAppliance"/> the keys are stored for.</param>
        /// <param name="keyCollection">The collection of <see cref="AuthenticationKey"/>s for which the <see cref="SharedKeyInformation"/>s should be deleted.</param>
        void DeleteSharedKeyInformationForKeys(Guid applianceId, IEnumerable<AuthenticationKey> keyCollection);
    }
}
