using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using SAL.BlueConnect.API.Devices.Config;

namespace SAL.BlueConnect.API.Keys {

	/// <summary>
	/// Stores one time key properties and functionality
	/// </summary>
	public class OneTimeKey : AuthenticationKey {

		/// <summary>
		/// Returns the userID this key is intended for
		/// </summary>
		public byte UserID		{ get; private set; }
		/// <summary>
		/// Returns the one time key id
		/// </summary>
		public ushort OtkID	{ get; private set; }
		/// <summary>
		/// Returns the validity start
		/// </summary>
		public DateTime ValidFrom	{ get; private set; }
		/// <summary>
		/// Returns the validity end
		/// </summary>
		public DateTime ValidUntil { get; private set; }


		/// <summary>
		/// Creates a new one time key object
		/// </summary>
		/// <param name="keyInfo">Origin of the key (Outside, Embedded, Both)</param>
		/// <param name="creationDate">Creation date of the key</param>
		/// <param name="keyData">32 Byte one time key data</param>
		/// <param name="rootId">RootID of the associated root key</param>
		/// <param name="validFrom">Validity start</param>
		/// <param name="validUntil">Validity end</param>
		/// <param name="otkId">One time key ID</param>
		public OneTimeKey(KeyInfo keyInfo, DateTime creationDate, byte[] keyData, ushort rootId, DateTime validFrom, DateTime validUntil, ushort otkId) : base(keyInfo, creationDate, keyData, rootId) {

			// The base constructor also receives rootId; RootID is set again here because
			// KeyIdsToGuid below reads it.
			Created				= creationDate;
			RootID				= rootId;
			// Keys built from IDs always get user ID 0xFF. Keys parsed from a Guid take byte 13 as
			// it stands instead.
			UserID				= 0xFF;
			OtkID				= otkId;
			ValidFrom 			= validFrom;
			ValidUntil			= validUntil;

			// Must run after RootID and OtkID are set, or the Guid would hold stale values.
			Id					= KeyIdsToGuid(RootID, UserID, OtkID);
			Type				= KeyType.ONE_TIME_KEY;
		}

		/// <summary>
		/// Creates a new one time key object
		/// </summary>
		/// <param name="keyInfo">Origin of the key (Outside, Embedded, Both)</param>
		/// <param name="creationDate">Creation date of the key</param>
		/// <param name="keyData">32 Byte one time key data</param>
		/// <param name="keyId">Key ID</param>
		/// <param name="keyState">The state of the key (new, used, deleted)</param>
		/// <param name="validFrom">Validity start</param>
		/// <param name="validUntil">Validity end</param>
		public OneTimeKey(KeyInfo keyInfo, DateTime creationDate, byte[] keyData, Guid keyId, DateTime validFrom, DateTime validUntil, KeyState keyState) : base(keyInfo, creationDate, keyData, keyState) {
			Created 			= creationDate;
			Id					= keyId;
			ValidFrom			= validFrom;
			ValidUntil 			= validUntil;
			Type 				= KeyType.ONE_TIME_KEY;

			// Must run after Id is set, because the IDs are read back from it.
			SetIDs();
		}

		/// <summary>
		/// Turns the IDs into the keys Guid
		/// </summary>
		/// <param name="rootId">The key RootID</param>
		/// <param name="userId">The key Userid</param>
		/// <param name="otkId">The one time key id</param>
		/// <returns>The IDs as Guid</returns>
		public static Guid KeyIdsToGuid(UInt16 rootId, byte userId, ushort otkId) {

			// Layout of the ID: bytes 11-12 root ID, byte 13 user ID, bytes 14-15 one-time key ID,
			// bytes 0-10 zero. On a little-endian machine, root 0x0102 with OTK 0x0304 gives bytes
			// 11..15 = 02 01 FF 04 03.
			byte[] idBytes = new byte[16];
			BitConverter.GetBytes(rootId).CopyTo(idBytes, 11);
			idBytes[13]			= userId;
			BitConverter.GetBytes(otkId).CopyTo(idBytes, 14);

			// The Guid(byte[]) constructor and ToByteArray round-trip the same byte order, so
			// SetIDs reads the fields back from the same offsets.
			return new Guid(idBytes);
		}



		// private stuff

		/// <summary>
		/// Sets the UserID, RootID and OtkID from the ID data
		/// </summary>
		private void SetIDs() {

			// The offsets must match KeyIdsToGuid exactly, or the parsed IDs come out wrong.
			byte[] bytes 			= Id.ToByteArray();

			RootID					= BitConverter.ToUInt16(bytes, 11);
			UserID					= bytes[13];
			OtkID					= BitConverter.ToUInt16(bytes, 14);
		}


		public override string ToString()
		{
			return String.Format("[OneTimeKey: UserID={0}, OtkID={1}, ValidFrom={2}, ValidUntil={3}, RootId = {4}, KeyData={5}]",
									UserID,
									OtkID,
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
			
			// Fixed 12-byte block: bytes 0-1 root ID, bytes 2-3 OTK ID, and from byte 4 the UTC
			// timestamp of ValidUntil. ValidFrom is not sent to the device. If the timestamp bytes
			// do not fit in the remaining space, CopyTo throws.
			byte[] userInfo			= new byte[12];

			// BitConverter uses the machine byte order; the device reads these bytes at fixed
			// positions.
			BitConverter.GetBytes(RootID).CopyTo(userInfo, 0);
			BitConverter.GetBytes(OtkID).CopyTo(userInfo, 2);
			BitConverter.GetBytes(GetUtcTimeStamp(ValidUntil)).CopyTo(userInfo, 4);

			return userInfo;
		}
		protected override void AddKeyPropertiesToJsonExchange(KeyExchange exchange)
		{
			exchange.ValidFrom = ValidFrom;
			exchange.ValidUntil = ValidUntil;
			exchange.UserId = UserID;
			exchange.OTKId = OtkID;
		}

		// internal


		protected internal override KeyState KeyValidity(DateTime datetimeStamp) {
			
			// Starts from the stored state flags and only adds flags to them; none are cleared.
			KeyState keyValidityState = base.State;

			// start
			if (datetimeStamp < ValidFrom) {
				// The start check and the end check are independent, so a key whose ValidFrom is
				// after its ValidUntil can carry both flags.
				keyValidityState	|= KeyState.KEY_VALIDITY_START_NOT_REACHED;
			}
			// end
			if (datetimeStamp > ValidUntil) {
			    keyValidityState	|= KeyState.KEY_VALIDITY_OUT_OF_TIME;		    
			}

			// The KEY_IS_VALID flag is decided by CheckTimeStamps, not by the two comparisons
			// above, so the boundary rules come from there.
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
