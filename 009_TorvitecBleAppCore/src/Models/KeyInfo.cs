using System;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// Contains basic information about a key.
    /// The <see cref="Id"/> is used as the primary key for persistence of the record in the db if necessary 
    /// to distinguish multiple keys with same <see cref="KeyId"/> for different appliances. This has the consequence that
    /// a key will be always associated to one appliance. <see cref="KeyId"/> and <see cref="ApplianceId"/> are also provided
    /// for unique identification (a key is uniquely identified by the pair (<see cref="KeyId"/>, <see cref="ApplianceId"/>).
    /// <see cref="Name"/> is a user-provided name.
    /// </summary>
    public class KeyInfo : IKeyInfo
    {
        /// <summary>
        /// Returns the id of the key info object.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// Returns the id of the key that is represented by this key info object.
        /// </summary>
        public Guid KeyId { get; }

        /// <summary>
        /// Returns the appliance to wich the represented key belongs.
        /// </summary>
        public Guid ApplianceId { get; }

        /// <summary>
        /// Returns the name of the key.
        /// </summary>
        public KeyName Name { get; set; }

        /// <summary>
        /// Creates a new instance.
        /// None of the given values may be null or largely invalid.
        /// </summary>
        public KeyInfo(Guid id, Guid keyId, Guid applianceId, KeyName name)
        {
            // Guid.Empty is rejected for all three ids. Equals compares only Id, so two infos with
            // the same KeyId and ApplianceId but different Ids are not equal.
            Guard.NotEmpty(id, nameof(id));
            Guard.NotEmpty(keyId, nameof(keyId));
            Guard.NotEmpty(applianceId, nameof(applianceId));
            Guard.NotNull(name, nameof(name));

            this.Id = id;
            this.KeyId = keyId;
            this.ApplianceId = applianceId;
            this.Name = name;
        }

        /// <summary>
        /// Indicates whether the other object has equal value, ignoring reference equality.
        /// </summary>
        public bool Equals(IKeyInfo other) => other != null ? this.Id.Equals(other.Id) : false;

        /// <inheritdoc/>
        public override string ToString()
        {
            // Name is formatted through its own ToString.
            return $"Key {this.KeyId} for appliance {this.ApplianceId}: Id={this.Id}, Name={this.Name}";
        }
    }
}
