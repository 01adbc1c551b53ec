using Torvitec.BlueControl.Core.IO.Xml;

using System.Collections.Generic;
using System.Xml.Linq;

namespace Torvitec.BlueControl.Core.Menus.Concept.Input.Xml
{
	/// <summary>
	/// State prevents using instances in different, changing contexts.
	/// </summary>
	public interface IXmlParser
	{
		/// <summary>
		/// The xml schema this parser supports.
		/// </summary>
		string SupportedSchema { get; }

		/// <summary>
		/// Error that happened during parsing the last parameter set
		/// </summary>
		IReadOnlyList<XmlParseError> Errors { get; }

		/// <summary>
		/// Parses a parameter set from the xml element. Throws exceptions if parsing was unsuccessful.
		/// </summary>
		/// <param name="root">Xml element hosting the parameter set.</param>
		MenuConceptSet ParseParameterSet(XElement root);
	}
}
