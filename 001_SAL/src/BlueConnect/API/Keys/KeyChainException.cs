using System;

namespace SAL.BlueConnect.API.Keys {
	/// <summary>
	/// A custom exception for general KeyChain errors (error code stored in KeyChainError)
	/// </summary>
	public class KeyChainException : Exception {

		/// <summary>
		/// The error represented by this exception
		/// </summary>
		public KeyChainError Error { get; }

		/// <summary>
		/// Creates a new KeyChain exception
		/// </summary>
		/// <param name="error"></param>
		/// <param name="message"></param>
		public KeyChainException(KeyChainError error, String message) : base(message) {
			// The error code is kept apart from the message so callers can branch on it without
			// parsing text.
			Error = error;
		}
	}
}
