/*
 * Exception of the ArgumentException kind for an invalid translation ID, with the three usual
 * exception constructors passing message and inner exception through.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept.Input.Xml.Exceptions
{
	using System;

	public class InvalidTranslationIdException : ArgumentException
	{
		public InvalidTranslationIdException()
		{
		}

		public InvalidTranslationIdException( string message )
			: base( message )
		{
		}

		public InvalidTranslationIdException( string message, Exception innerException )
			: base( message, innerException )
		{
		}
	}
}
