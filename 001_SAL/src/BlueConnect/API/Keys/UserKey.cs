using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAL.BlueConnect.API.Devices.Config;

namespace SAL.BlueConnect.API.Keys {
	
	/// <summary>
	/// Stores user key properties and functionality
	/// </summary>
	public class UserKey : AuthenticationKey {

		/// <summary>
		/// Returns the userID this key is intended for
		/// </summary>
		public byte UserID		{ get; private set; }
		/// <summary>
		/// Returns the validity start
		/// </summary>
		public DateTime ValidFrom	{ get; private set; }
		/// <summary>
		/// Returns the validity end
		/// </summary>
		public DateTime ValidUntil	{ get; private set; }


		/// <summary>
		/// Creates a new user key object
		/// </summary>
		/// <param name="keyInfo">Origin of the key (Outside, Embedded, Both)</param>
		/// <param name="creationDate">Creation date of the key</param>
		/// <param name="keyData">32 Byte user key data</param>
		/// <param name="rootId">RootID of the associated root key</param>
		/// <param name="validFrom">Validity start</param>
		/// <param name="validUntil">Validity end</param>
		/// <param name="userId">User id</param>
		public UserKey(KeyInfo keyInfo, DateTime creationDate, byte[] keyData, UInt16 rootId, DateTime validFrom, DateTime validUntil, byte userId) : base(keyInfo, creationDate, keyData, rootId) {

			// RootID is set by the base constructor and is read just below by KeyIdsToGuid.
			UserID				= userId;
			ValidFrom 			= validFrom;
			ValidUntil 			= validUntil;

			// Must run after UserID is set, or the Guid would hold a stale user ID.
			Id					= KeyIdsToGuid(RootID, UserID);
			Type				= KeyType.USER_KEY;
		}

		/// <summary>
		/// Creates a new user key object
		/// </summary>
		/// <param name="keyInfo">Origin of the key (Outside, Embedded, Both)</param>
		/// <param name="creationDate">Creation date of the key</param>
		/// <param name="keyData">32 Byte user key data</param>
		/// <param name="keyId">Key ID</param>
		/// <param name="keyState">The state of the key (new, used, deleted)</param>
		/// <param name="validFrom">Validity start</param>
		/// <param name="validUntil">Validity end</param>
		public UserKey(KeyInfo keyInfo, DateTime creationDate, byte[] keyData, Guid keyId, DateTime validFrom, DateTime validUntil, KeyState keyState) : base(keyInfo, creationDate, keyData, keyState) {
			Id					= keyId;
			ValidFrom			= validFrom;
			ValidUntil 			= validUntil;
			Type 				= KeyType.USER_KEY;

			// Must run after Id is set, because the IDs are read back from it.
			SetRootAndUserID();
		}
		  

		/// <summary>
		/// Turns the two IDs into the keys Guid
		/// </summary>
		/// <param name="rootId">The key RootID</param>
		/// <param name="userId">The key Userid</param>
		/// <returns>The IDs as Guid</returns>
		public static Guid KeyIdsToGuid(UInt16 rootId, byte userId) {
			
			// Layout of the ID: bytes 13-14 root ID, byte 15 user ID, bytes 0-12 zero. This
			// differs from the one-time key layout, which places the root ID at 11-12. On a
			// little-endian machine, root 0x0102 with user 5 gives bytes 13..15 = 02 01 05.
			byte[] idBytes = new byte[16];
			BitConverter.GetBytes(rootId).CopyTo(idBytes, 13);
			idBytes[15] = userId;
			
			return new Guid(idBytes);
		}

        

		// private stuff

		/// <summary>
		/// Sets the UserID and RootID from the ID data
		/// </summary>
		private void SetRootAndUserID() {

			byte[] bytes 			= Id.ToByteArray();

			// The offsets must match KeyIdsToGuid.
			RootID					= BitConverter.ToUInt16(bytes, 13);
			UserID					= bytes[15];
		}


		public override string ToString() {
			return String.Format("[UserKey: UserID={0}, ValidFrom={1}, ValidUntil={2}, RootId = {3}, KeyData={4}]",
			                                   		UserID,
			                                   		ValidFrom,
			                                   		ValidUntil,
													RootID,
													BitConverter.ToString(Data));
		}


		// protected


		/// <summary>
		/// Returns the blocks information
		/// </summary>
		/// <returns>The blocks information</returns>
		protected internal override byte[] GetBlockInformation() {
			
			// Three-byte block: bytes 0-1 root ID, byte 2 user ID. No validity dates are sent to
			// the device.
			byte[] userInfo			= new byte[3]; 

			BitConverter.GetBytes(RootID).CopyTo(userInfo, 0);
			userInfo[2]				= UserID;

			return userInfo;
		}

		/// <summary>
		/// Unlike a one-time key, no OTK ID is added to the exchange.
		/// </summary>
		protected override void AddKeyPropertiesToJsonExchange(KeyExchange exchange)
		{
			exchange.ValidFrom = ValidFrom;
			exchange.ValidUntil = ValidUntil;
			exchange.UserId = UserID;
		}

		// internal


		protected internal override KeyState KeyValidity(DateTime datetimeStamp) {

			// Starts from the stored state flags and only adds flags to them; none are cleared.
			KeyState keyValidityState = State;

			// start
			if (datetimeStamp < ValidFrom) {
				// The start check and the end check are independent, so both flags can be set at
				// once if ValidFrom is after ValidUntil.
				keyValidityState	|= KeyState.KEY_VALIDITY_START_NOT_REACHED;
			}
			// end
			if (datetimeStamp > ValidUntil) {
				keyValidityState	|= KeyState.KEY_VALIDITY_OUT_OF_TIME;
			}

			// The KEY_IS_VALID flag is decided by CheckTimeStamps, so the boundary rules come from
			// there.
			if (CheckTimeStamps(ValidFrom, ValidUntil, datetimeStamp)) {
				keyValidityState	|= KeyState.KEY_IS_VALID;
			}

			return keyValidityState;
		}

		/// <summary>
		/// Checks if the timespan described with this key is valid according to the timestamp
		/// </summary>
		/// <param name="datetimeStamp">The timestamp to check</param>
		/// <returns>True if valid</returns>
		protected internal override bool TimeSpanValid(DateTime datetimeStamp) {
		   // Uses the same rule as the KEY_IS_VALID flag in KeyValidity.
		   return CheckTimeStamps(ValidFrom, ValidUntil, datetimeStamp);
		}
	}
}
