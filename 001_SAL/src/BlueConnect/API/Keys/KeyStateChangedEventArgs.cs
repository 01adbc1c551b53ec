using System;
using System.Collections.Generic;

namespace SAL.BlueConnect.API.Keys {
	/// <summary>
	/// Stores information about events of the KeyChain
	/// </summary>
	public class KeyStateChangedEventArgs : EventArgs {

		/// <summary>
		/// A list of affected keys
		/// </summary>
		public IList<AuthenticationKey> Keys { get; private set; }
		/// <summary>
		/// The device id associated with the keys
		/// </summary>
		public Guid DeviceID { get; private set; }

		/// <summary>
		/// Creates a new event arg for KeyChain event handling
		/// </summary>
		/// <param name="keys"></param>
		/// <param name="deviceId"></param>
		public KeyStateChangedEventArgs(IList<AuthenticationKey> keys, Guid deviceId) {
			// The list is stored as passed, not copied, so later changes by the sender show
			// through to handlers.
			this.Keys = keys;
			DeviceID = deviceId;
		}
	}
}
