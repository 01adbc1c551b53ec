/*
 * Exception signalling a rejected password, with the three usual exception constructors.
 */
using System;

namespace Torvitec.BlueControl.Core.Authorization
{
	public class WrongPasswordException : Exception
	{
		public WrongPasswordException()
		{ }

		public WrongPasswordException(string message)
			: base(message)
		{ }

		public WrongPasswordException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
