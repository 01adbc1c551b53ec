/*
 * Stores key metadata and shared-key records for appliances in two dynamic storage managers, and
 * reports each save or delete to the app through an MvvmCross messenger. Every load reads the
 * whole stored set and filters it in memory, matching by appliance id and by either one key id or
 * any id in a key collection. Renaming goes through LoadInfoForKeyAsync to choose between editing
 * a record and creating one, then saves through PersistKeyInfoAsync. Deletions take a snapshot of
 * the matching entries, remove them one at a time, then publish a single
 * SignificantDataChangeMessage.
 */
using Torvitec.App.Core.Extensions.System;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.Core;
using Torvitec.Core.Linq;
using MvvmCross.Plugin.Messenger;
using SAL.BlueConnect.API.Keys;
using SAL.DynamicStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Services
{
    public class KeyStorageService : IKeyStorageService
    {
        /// <summary>
        /// Key metadata store; its entries hold appliance and key ids that IsRelevantKeyInfo
        /// compares as text against Guid.ToString().
        /// </summary>
        private readonly SAL.DynamicStorage.IDynamicStorageManager<Torvitec.BleApp.Core.Models.Persistance.PersistableKeyInfo> _keyInfoStorage;

        private readonly MvvmCross.Plugin.Messenger.IMvxMessenger _messageBus;

        /// <summary>
        /// Shared-key store; unlike the key metadata store, its entries are matched by Guid
        /// equality.
        /// </summary>
        private readonly SAL.DynamicStorage.IDynamicStorageManager<Torvitec.BleApp.Core.Models.Persistance.PersistableSharedKeyInformation> _sharedKeyInfoStorage;

        public KeyStorageService(MvvmCross.Plugin.Messenger.IMvxMessenger messageBus,
                                 SAL.DynamicStorage.IDynamicStorageManager<Torvitec.BleApp.Core.Models.Persistance.PersistableKeyInfo> keyInfoStorage,
                                 SAL.DynamicStorage.IDynamicStorageManager<Torvitec.BleApp.Core.Models.Persistance.PersistableSharedKeyInformation> sharedKeyInfoStorage)
        {
            // Dependencies are checked once here, so the methods below use the fields without null
            // checks.
            Guard.NotNull(messageBus, nameof(messageBus));
            Guard.NotNull(keyInfoStorage, nameof(keyInfoStorage));
            Guard.NotNull(sharedKeyInfoStorage, nameof(sharedKeyInfoStorage));

            _messageBus = messageBus;
            _keyInfoStorage = keyInfoStorage;
            _sharedKeyInfoStorage = sharedKeyInfoStorage;
        }

        /// <summary>
        /// Keeps stored entries whose appliance id matches and whose key id equals the Id of any
        /// key in keyCollection; an empty collection yields an empty list. keyCollection is
        /// enumerated again for each stored entry, so a lazy query would be re-run many times.
        /// </summary>
        public IReadOnlyList<Torvitec.BleApp.Core.Models.IKeyInfo> LoadInfosForKeys(System.Guid applianceId, IEnumerable<SAL.BlueConnect.API.Keys.AuthenticationKey> keyCollection)
        {
            Guard.NotEmpty(applianceId, nameof(applianceId));
            Guard.NotNull(keyCollection, nameof(keyCollection));

            return _keyInfoStorage.Get()
                         .Where((info) => IsRelevantKeyInfo(info, applianceId, keyCollection))
                         .Select((Torvitec.BleApp.Core.Models.Persistance.PersistableKeyInfo info) => info.ToInstance())
                         .ToReadOnlyList<Torvitec.BleApp.Core.Models.IKeyInfo>();
        }

        /// <summary>
        /// Converts the model to its persistable form, writes it through SetAsync, and only then
        /// publishes the change message.
        /// </summary>
        public async Task PersistKeyInfoAsync(Torvitec.BleApp.Core.Models.IKeyInfo keyInfo)
        {
            Torvitec.BleApp.Core.Models.Persistance.PersistableKeyInfo persistableKeyInfo = Torvitec.BleApp.Core.Models.Persistance.PersistableKeyInfo.ForInstance(keyInfo);
            await _keyInfoStorage.SetAsync(persistableKeyInfo)
                           .ConfigureAwait(false);

            // Runs after the write has completed, so subscribers that read storage see the new
            // record; if SetAsync throws, no message is sent.
            _messageBus.Publish(new Torvitec.BleApp.Core.Messages.SignificantDataChangeMessage(this, keyInfo));
        }

        /// <summary>
        /// Uses the existing record when LoadInfoForKeyAsync finds one for this device and key,
        /// otherwise builds a new one; either way the result is saved and announced through
        /// PersistKeyInfoAsync.
        /// </summary>
        public async Task RenameKeyAsync(Torvitec.App.Core.Interfaces.IAppliance appliance, SAL.BlueConnect.API.Keys.AuthenticationKey key, Torvitec.BleApp.Core.Models.KeyName newName)
        {
            Torvitec.BleApp.Core.Models.IKeyInfo newKeyInfo = await LoadInfoForKeyAsync(appliance.DeviceId, key.Id)
                                                              .ConfigureAwait(false);

            if (newKeyInfo == null)
            {
                // No record yet: the new entry's id is derived from the key id combined with the
                // device id, and it starts with the requested name.
                newKeyInfo = new Torvitec.BleApp.Core.Models.KeyInfo(key.Id.Combine(appliance.DeviceId), key.Id, appliance.DeviceId, newName);
            }
            else
            {
                // Only the name changes; the rest of the loaded record is written back unchanged.
                newKeyInfo.Name = newName;
            }

            await PersistKeyInfoAsync(newKeyInfo)
            .ConfigureAwait(false);
        }

        public void DeleteKeyInfo(Torvitec.App.Core.Interfaces.IAppliance appliance, SAL.BlueConnect.API.Keys.AuthenticationKey key)
        {
            Guard.NotNull(appliance, nameof(appliance));
            Guard.NotNull(key, nameof(key));

            // ToArray takes a snapshot before the removal loop, so the loop and the message use the same entries.
            IEnumerable<Torvitec.BleApp.Core.Models.Persistance.PersistableKeyInfo> keyInfos = (from info in _keyInfoStorage.Get()
                                                                  where IsRelevantKeyInfo(info, appliance.DeviceId, key.Id)
                                                                  select info).ToArray();
            // The message below carries these removed entries and is published even when nothing
            // matched, in which case it carries an empty array.
            foreach (Torvitec.BleApp.Core.Models.Persistance.PersistableKeyInfo keyInfo in keyInfos)
            {
                // A foreach iteration variable is read-only and cannot be passed by ref, so it is
                // copied to a local first.
                var entry = keyInfo;
                _keyInfoStorage.Remove(ref entry);
            }

            // Notify the app
            _messageBus.Publish(new Torvitec.BleApp.Core.Messages.SignificantDataChangeMessage(this, keyInfos));
        }

        /// <summary>
        /// Same filtering as LoadInfosForKeys, but over shared-key records and with Guid
        /// comparisons; an empty key collection gives an empty list.
        /// </summary>
        public IReadOnlyList<Torvitec.BleApp.Core.Models.SharedKeyInformation> LoadSharedKeyInformationForKeys(Guid applianceId, IEnumerable<SAL.BlueConnect.API.Keys.AuthenticationKey> keyCollection)
        {
            Guard.NotEmpty(applianceId, nameof(applianceId));
            Guard.NotNull(keyCollection, nameof(keyCollection));

            return _sharedKeyInfoStorage.Get()
                                .Where((info) => IsRelevantSharedKeyInfo(info, applianceId, keyCollection))
                                .Select(info => info.ToInstance())
                                .ToReadOnlyList();
        }

        public void DeleteSharedKeyInformationForKey(Guid applianceId, SAL.BlueConnect.API.Keys.AuthenticationKey key)
        {
            Guard.NotEmpty(applianceId, nameof(applianceId));
            Guard.NotNull(key, nameof(key));
            
            // Wraps the single key in a one-element array so both overloads share the same removal
            // and notification path.
            DeleteSharedKeyInformationForKeys(applianceId, new SAL.BlueConnect.API.Keys.AuthenticationKey[] { key });
        }

        /// <summary>
        /// The published message carries the requested keyCollection rather than the removed
        /// records, and it is sent even when nothing matched.
        /// </summary>
        public void DeleteSharedKeyInformationForKeys(Guid applianceId, IEnumerable<SAL.BlueConnect.API.Keys.AuthenticationKey> keyCollection)
        {
            Guard.NotEmpty(applianceId, nameof(applianceId));
            Guard.NotNull(keyCollection, nameof(keyCollection));

            Torvitec.BleApp.Core.Models.Persistance.PersistableSharedKeyInformation[] keyInfos = (from info in _sharedKeyInfoStorage.Get()
                                                                  where IsRelevantSharedKeyInfo(info, applianceId, keyCollection)
                                                                  select info).ToArray();
            foreach (Torvitec.BleApp.Core.Models.Persistance.PersistableSharedKeyInformation keyInfo in keyInfos)
            {
                var entry = keyInfo;
                _sharedKeyInfoStorage.Remove(ref entry);
            }

            // Notify the app
            _messageBus.Publish(new Torvitec.BleApp.Core.Messages.SignificantDataChangeMessage(this, keyCollection));
        }

        /// <summary>
        /// True when the stored appliance id equals applianceId as text and any key's Id matches
        /// the stored key id as text; string Equals is case-sensitive, so the stored ids must have
        /// exactly the form Guid.ToString() produces.
        /// </summary>
        private static bool IsRelevantKeyInfo(Torvitec.BleApp.Core.Models.Persistance.PersistableKeyInfo info, Guid applianceId, IEnumerable<SAL.BlueConnect.API.Keys.AuthenticationKey> keyCollection)
        {
            Guard.NotNull(info, nameof(info));
            Guard.NotEmpty(applianceId, nameof(applianceId));
            Guard.NotNull(keyCollection, nameof(keyCollection));

            return applianceId.ToString().Equals(info.ApplianceId) && keyCollection.Any(key => key.Id.ToString().Equals(info.KeyId));
        }

        /// <summary>
        /// Single-key variant used by DeleteKeyInfo and LoadInfoForKeyAsync, with the same text
        /// comparison.
        /// </summary>
        private static bool IsRelevantKeyInfo(Torvitec.BleApp.Core.Models.Persistance.PersistableKeyInfo info, Guid applianceId, Guid keyId)
        {
            Guard.NotNull(info, nameof(info));
            Guard.NotEmpty(applianceId, nameof(applianceId));
            Guard.NotEmpty(keyId, nameof(keyId));

            return applianceId.ToString().Equals(info.ApplianceId) && keyId.ToString().Equals(info.KeyId);
        }

        /// <summary>
        /// Compares the stored device and key ids through Guid.Equals, with no conversion to text.
        /// </summary>
        private static bool IsRelevantSharedKeyInfo(Torvitec.BleApp.Core.Models.Persistance.PersistableSharedKeyInformation info, Guid applianceId, IEnumerable<SAL.BlueConnect.API.Keys.AuthenticationKey> keyCollection)
        {
            Guard.NotNull(info, nameof(info));
            Guard.NotEmpty(applianceId, nameof(applianceId));
            Guard.NotNull(keyCollection, nameof(keyCollection));

            return applianceId.Equals(info.DeviceId) && keyCollection.Any(key => key.Id.Equals(info.KeyId));
        }

        /// <summary>
        /// Returns the first stored match converted to the model, or null when none exists;
        /// RenameKeyAsync relies on that null to decide whether to create a record.
        /// </summary>
        public async Task<Torvitec.BleApp.Core.Models.IKeyInfo> LoadInfoForKeyAsync(Guid applianceId, Guid keyId)
        {
            Guard.NotEmpty(applianceId, nameof(applianceId));
            Guard.NotEmpty(keyId, nameof(keyId));

            return (await _keyInfoStorage.GetAsync()
                           .ConfigureAwait(false))
                .Where((info) =>
                        IsRelevantKeyInfo(info, applianceId, keyId))
                .Select(info => info.ToInstance())
                .FirstOrDefault();
        }

    }
}
