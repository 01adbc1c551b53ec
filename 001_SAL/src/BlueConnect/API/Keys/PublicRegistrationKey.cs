using System;
using System.Linq;
using SAL.BlueConnect.API.Devices.Config;

namespace SAL.BlueConnect.API.Keys {
	/// <summary>
	/// Stores public registration key properties and functionality
	/// </summary>
	public class PublicRegistrationKey : AuthenticationKey {

		/// <summary>
		/// Fixed ID with all 16 bytes 0x7F. The first constructor always uses it, so every key
		/// built that way gets the same Id.
		/// </summary>
		public static readonly Guid RegistrationId = new Guid(Enumerable.Repeat((byte)0x7F, 16).ToArray());

		/// <summary>
		/// Creates a new public registration key object
		/// </summary>
		/// <param name="keyInfo">Origin of the key (Outside, Embedded, Both)</param>
		/// <param name="creationDate">Creation date of the key</param>
		/// <param name="keyData">32 Byte register key data</param>
		public PublicRegistrationKey(KeyInfo keyInfo, DateTime creationDate, byte[] keyData) : base(keyInfo, creationDate, keyData, (ushort)0) {
			// Root ID 0 is passed to the base, since this key does not belong to a root.
			Id		 			= RegistrationId;
			Type 				= KeyType.PUBLIC_REGISTRATION_KEY;
			Data 				= keyData;
			Created 			= creationDate;
		}

		/// <summary>
		/// Creates a new public registration key object
		/// </summary>
		/// <param name="keyInfo">Origin of the key (Outside, Embedded, Both)</param>
		/// <param name="id">Key ID</param>
		/// <param name="creationDate">Creation date of the key</param>
		/// <param name="keyData">32 Byte register key data</param>
		/// <param name="keyState">The state of the key (new, used, deleted)</param>
		public PublicRegistrationKey(KeyInfo keyInfo, Guid id, DateTime creationDate, byte[] keyData, KeyState keyState) : base(keyInfo, creationDate, keyData, keyState) {
			// Keeps whatever ID was stored, which need not be RegistrationId.
			Id = id;
			Type = KeyType.PUBLIC_REGISTRATION_KEY;
			Data = keyData;
			Created = creationDate;
		}

		/// <summary>
		/// Returns the blocks information
		/// </summary>
		/// <returns>The blocks information</returns>
		protected internal override byte[] GetBlockInformation() {
			// This key has no block data; the device receives an empty array.
			return new byte[0];
		}

		protected override void AddKeyPropertiesToJsonExchange(KeyExchange exchange)
		{
			// nothing to do here
		}

		// internal


		protected internal override KeyState KeyValidity(DateTime datetimeStamp) {
			// There is no time window, so the stored state is returned unchanged.
			return State;
		}

		/// <summary>
		/// Checks if the timespan described with this key is valid according to the timestamp
		/// </summary>
		/// <param name="datetimeStamp">The timestamp to check</param>
		/// <returns>True if valid</returns>
		protected internal override bool TimeSpanValid(DateTime datetimeStamp) {
			// Always in time; there are no validity dates.
			return true;
		}
	}
}
