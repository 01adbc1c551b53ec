using System;
using SAL.BlueConnect.API.Devices.Config;

namespace SAL.BlueConnect.API.Keys {
	
	/// <summary>
	/// Stores root key properties and functionality
	/// </summary>
	public class RootKey : AuthenticationKey {

		/// <summary>
		/// Creates a new root key object
		/// </summary>
		/// <param name="keyInfo">Origin of the key (Outside, Embedded, Both)</param>
		/// <param name="id">The ID of the key as Guid</param>
		/// <param name="creationDate">Creation date of the key</param>
		/// <param name="keyData">32 Byte root key data</param>
		/// <param name="rootId">Root ID</param>
		public RootKey(KeyInfo keyInfo, Guid id, DateTime creationDate, byte[] keyData, UInt16 rootId) : base(keyInfo, creationDate, keyData, rootId) {
			Id 					= id;
			Type 				= KeyType.ROOT_KEY;
			// Root keys are marked valid on creation, whatever time is later checked.
			State				|= KeyState.KEY_IS_VALID;
		}

		/// <summary>
		/// Creates a new root key object
		/// </summary>
		/// <param name="keyInfo">Origin of the key (Outside, Embedded, Both)</param>
		/// <param name="id">The ID of the key as Guid</param>
		/// <param name="creationDate">Creation date of the key</param>
		/// <param name="keyData">32 Byte root key data</param>
		/// <param name="keyState">The state of the key (new, used, deleted)</param>
		public RootKey(KeyInfo keyInfo, Guid id, DateTime creationDate, byte[] keyData, KeyState keyState) : base(keyInfo, creationDate, keyData, keyState) {
			Id 					= id;
			Type 				= KeyType.ROOT_KEY;
			// Reads the root ID from bytes 14-15, matching KeyIdToGuid. The first constructor
			// instead stores the given id with no such check.
			RootID				= BitConverter.ToUInt16(id.ToByteArray(), 14);
			// OR keeps the flags from the stored keyState and adds validity.
			State				|= KeyState.KEY_IS_VALID;
		}

		/// <summary>
		/// Turns the root ID into the keys Guid
		/// </summary>
		/// <param name="rootId">The key RootID</param>
		/// <returns>The ID as Guid</returns>
		public static Guid KeyIdToGuid(UInt16 rootId) {
			// Only bytes 14-15 hold the root ID; bytes 0-13 are zero. On a little-endian machine,
			// root 0x0102 gives bytes 14-15 = 02 01.
			byte[] idBytes = new byte[16];
			BitConverter.GetBytes(rootId).CopyTo(idBytes, 14);
			return new Guid(idBytes);
		}


		/// <summary>
		/// Returns the blocks information
		/// </summary>
		/// <returns>The blocks information</returns>
		protected internal override byte[] GetBlockInformation() {
			// Two-byte block holding only the root ID, in machine byte order.
			return BitConverter.GetBytes(RootID);
		}

		protected override void AddKeyPropertiesToJsonExchange(KeyExchange exchange)
		{
			// nothing to do here
		}

		// internal


		protected internal override KeyState KeyValidity(DateTime datetimeStamp) {
			// No time window; root keys report their stored state, which always includes
			// KEY_IS_VALID.
			return State;
		}

		/// <summary>
		/// Checks if the timespan described with this key is valid according to the timestamp
		/// </summary>
		/// <param name="datetimeStamp">The timestamp to check</param>
		/// <returns>True if valid</returns>
		protected internal override bool TimeSpanValid(DateTime datetimeStamp) {
			return true;
		}
	}
}
