using System;

namespace SAL.BlueConnect.API.Keys {
	/// <summary>
	/// Stores information about error events of the KeyChain
	/// </summary>
	public class KeyChainErrorEventArgs : EventArgs {

		/// <summary>
		/// What happened
		/// </summary>
		public KeyChainError Error { get; private set; }
		/// <summary>
		/// An optional message
		/// </summary>
		public String Message { get; private set; }

		/// <summary>
		/// Creates an event arg for KeyChain error event handling purposes
		/// </summary>
		/// <param name="error">What happened</param>
		/// <param name="message">An optional message</param>
		public KeyChainErrorEventArgs(KeyChainError error, String message) {
			// Message may be null; ToString then prints an empty text between the quotes.
			Error		= error;
			Message		= message;
		}

		/// <summary>
		/// Meant for logging; includes both the error code and the message.
		/// </summary>
		public override string ToString() {
			return "[KeyChainErrorEventArgs: Error='"+Error.ToString()+"' Message='"+Message+"']";
		}
	}
}
