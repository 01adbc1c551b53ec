/*
 * Describes a shared key: its ids, share token, creation time and retrieval deadline, plus a
 * SharingState that callers can change. The constructor rejects empty Guids and a null token, and
 * sets the deadline to CreatedAt plus DefaultRetrievalTimeout. The setter can move the deadline
 * later, or earlier as long as it is not before CreatedAt. IsAffectingContingent derives
 * contingent usage from State alone.
 */
using Torvitec.Core;
using System;

namespace Torvitec.BleApp.Core.Models
{
    public class SharedKeyInformation
    {
        /// <summary>
        /// 24 hours, so a key created at 10:00 is retrievable until 10:00 the next day unless
        /// RetrievableUntil is reassigned.
        /// </summary>
        public static readonly TimeSpan DefaultRetrievalTimeout = TimeSpan.FromHours(24);

        Guid _id;
        string _shareToken;
        DateTimeOffset _createdAt;
        DateTimeOffset _retrievableUntil;
        Guid _keyId;
        Guid _deviceId;

        public SharedKeyInformation(Guid id, string shareToken, DateTimeOffset createdAt, Guid keyId, Guid deviceId)
        {
            Guard.NotEmpty(id, nameof(id));
            // An empty token passes; only null is rejected.
            Guard.NotNull(shareToken, nameof(shareToken));
            Guard.NotEmpty(keyId, nameof(keyId));
            Guard.NotEmpty(deviceId, nameof(deviceId));
            _id = id;
            _shareToken = shareToken;
            _createdAt = createdAt;
            _keyId = keyId;
            _deviceId = deviceId;
            _retrievableUntil = _createdAt.Add(DefaultRetrievalTimeout);
        }

        public Guid ID => _id;
        public string ShareToken => _shareToken;
        public DateTimeOffset CreatedAt => _createdAt;

        public DateTimeOffset RetrievableUntil
        {
            get
            {
                return _retrievableUntil;
            }
            set
            {
                // The comparison is strict, so a value equal to CreatedAt is accepted.
                if (value < CreatedAt)
                {
                    throw new ArgumentException($"The {nameof(RetrievableUntil)} timestamp has to be after the {nameof(CreatedAt)} timestamp", nameof(value));
                }

                _retrievableUntil = value;
            }
        }

        public Guid KeyId => _keyId;
        public Guid DeviceId => _deviceId;

		/// <summary>
		/// Starts at the enum's default value until a caller assigns it.
		/// </summary>
		public SharingState State { get; set; }

        /// <summary>
        /// Certain states imply that channels associated to this key occupy a key contingent slot
        /// </summary>
        /// <returns>true if channels associated to this key occupy a key contingent slot</returns>
		public bool IsAffectingContingent()
		{
            // Only Retrieved counts; every other state leaves the contingent untouched.
            return State == SharingState.Retrieved;
		}
    }
}
