/*
 * Exception type raised when connecting fails, with the standard three constructors for message
 * and optional cause.
 */
using System;

namespace Torvitec.BlueControl.Core.Connection
{
	public class ConnectionFailedException : Exception
	{
		public ConnectionFailedException()
		{ }

		public ConnectionFailedException(string message)
			: base(message)
		{ }

		public ConnectionFailedException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
