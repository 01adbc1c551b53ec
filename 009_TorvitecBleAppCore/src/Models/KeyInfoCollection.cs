/*
 * Wraps an IKeyCollection and adds user-given key names on top of it. Every collection member and
 * query is passed straight to the wrapped instance. GetName looks up a name from the optional
 * IKeyInfo list and falls back to a type label. InfoKeySummary joins the two, so a key summary's
 * messages show the user's name for the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Torvitec.BleApp.Core.Models;
using Torvitec.Core;
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// Extends <see cref="IKeyCollection"/> with the functions related to the key names.
    /// </summary>
    public class KeyInfoCollection : IKeyInfoCollection
    {
        /// <summary>
        /// All collection behaviour, including enumeration, indexing and access levels, comes from
        /// this wrapped instance; this class keeps no key list of its own.
        /// </summary>
        private readonly IKeyCollection _collection;
        /// <summary>
        /// Optional. When null, every key is named by its type or Id.
        /// </summary>
        private readonly IReadOnlyCollection<IKeyInfo> _keyInfos;

        /// <summary>
        /// Creates a new key info collection.
        /// </summary>
        /// <param name="collection">The wrapped collection.</param>
        /// <param name="keyInfos">Additional key names.</param>
        public KeyInfoCollection(IKeyCollection collection, IReadOnlyCollection<IKeyInfo> keyInfos = null)
        {
            Guard.NotNull(collection, nameof(collection));
            _collection = collection;
            _keyInfos = keyInfos;
        }

        /// <summary>
        /// Returns the name of a key, if set. Otherwise, the key type name is returned.
        /// </summary>
        public string GetName(AuthenticationKey key)
        {
            // Infos are matched by KeyId alone, ignoring ApplianceId. The first info in
            // enumeration order with that KeyId and a non-empty name wins.
            Guid id = key.Id;

            if (_keyInfos != null)
            {
                foreach (var keyInfo in _keyInfos)
                {
                    Guid keyId = keyInfo.KeyId;
                    if (keyId.Equals(id) && !string.IsNullOrEmpty(keyInfo.Name))
                    {
                        return keyInfo.Name;
                    }
                }
            }

            // Without a matching name, the four known key types map to their type label strings;
            // any other type shows the key's Guid.
            switch (key.Type)
            {
                case KeyType.ROOT_KEY: return Strings.KeytypeROOTKEY;
                case KeyType.USER_KEY: return Strings.KeytypeUSERKEY;
                case KeyType.ONE_TIME_KEY: return Strings.KeytypeONETIMEKEY;
                case KeyType.ROOT_ACCESS_KEY: return Strings.KeytypeROOTACCESSKEY;
                default: return id.ToString();
            }
        }

        #region Delegation

        /// <inheritdoc/>
        public AuthenticationKey this[int index] => _collection[index];

        /// <inheritdoc/>
        public bool HasRootAccess => _collection.HasRootAccess;

        /// <inheritdoc/>
        public int Count => _collection.Count;

        /// <inheritdoc/>
        public UserAccessLevel UserAccessLevel => _collection.UserAccessLevel;

        /// <inheritdoc/>
        public bool HasPrimaryRootKey => _collection.HasPrimaryRootKey;

        /// <inheritdoc/>
        public bool HasSecondaryRootKey => _collection.HasSecondaryRootKey;

        /// <inheritdoc/>
        public string GetUserAccessLevelSummary() => _collection.GetUserAccessLevelSummary();

        /// <inheritdoc/>
        public System.Collections.Generic.IEnumerator<AuthenticationKey> GetEnumerator() => _collection.GetEnumerator();

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator() => _collection.GetEnumerator();

        /// <inheritdoc/>
        public bool IsCurrentlyValid(AuthenticationKey key) => _collection.IsCurrentlyValid(key);

        /// <inheritdoc/>
        public bool TryGetValiditySpanForKey(AuthenticationKey key, out DateTimeSpan span) => _collection.TryGetValiditySpanForKey(key, out span);

        /// <inheritdoc/>
        public bool IsUnlimitedValiditySpan(DateTimeSpan span) => _collection.IsUnlimitedValiditySpan(span);

        /// <inheritdoc/>
        public UserAccessLevel GetAccessLevelFromKey(AuthenticationKey key) => _collection.GetAccessLevelFromKey(key);

        /// <inheritdoc/>
        public KeySummary GetKeySummary(AuthenticationKey key, Func<AuthenticationKey, string> getKeyName) => this._collection.GetKeySummary(key, getKeyName);

        /// <summary>
        /// Unlike GetKeySummary, this needs no caller-supplied name function, because it supplies
        /// GetName so messages use the stored name when there is one.
        /// </summary>
        public KeySummary InfoKeySummary(AuthenticationKey key) => this._collection.GetKeySummary(key, this.GetName);

        /// <inheritdoc/>
        public bool IsAffectingContingent(AuthenticationKey key) => this._collection.IsAffectingContingent(key);

        #endregion
    }
}
