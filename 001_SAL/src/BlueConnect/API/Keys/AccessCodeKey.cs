/*
 * An access-code key whose validity is only the stored state flags, at every time stamp. It adds
 * no block information and no properties to the key exchange. The key chain therefore handles it
 * like any other key, but no time window can end it.
 */
using System;
using SAL.BlueConnect.API.Devices.Config;

namespace SAL.BlueConnect.API.Keys
{
	/// <summary>
	/// Stores an access code (its UTF-8 bytes) for a device; it carries no time window.
	/// </summary>
	public class AccessCodeKey : AuthenticationKey
	{
		/// <summary>
		/// A new key: the ushort 0 selects the base constructor that takes a root id, so State
		/// keeps the zero value of KeyState.
		/// </summary>
		public AccessCodeKey(KeyInfo keyInfo, byte[] keyData) : base(keyInfo, DateTime.Now, keyData, (ushort)0)
		{
			Id = Guid.NewGuid();
			Type = KeyType.ACCESS_CODE_KEY;
		}

		/// <summary>
		/// Rebuilds a stored key, as CreateKeyFromSerialization does, keeping its id, creation date
		/// and state.
		/// </summary>
		public AccessCodeKey(KeyInfo keyInfo, Guid id, DateTime creationDate, byte[] keyData, KeyState keyState) : base(keyInfo, creationDate, keyData, keyState)
		{
			Id = id;
			Type = KeyType.ACCESS_CODE_KEY;
		}

		protected internal override byte[] GetBlockInformation()
		{
			return new byte[0];
		}

		protected override void AddKeyPropertiesToJsonExchange(KeyExchange exchange)
		{
		}

		protected internal override KeyState KeyValidity(DateTime datetimeStamp)
		{
			// The time stamp is ignored, so IsValid depends only on these state flags.
			return State;
		}

		protected internal override bool TimeSpanValid(DateTime datetimeStamp)
		{
			return true;
		}
	}
}
