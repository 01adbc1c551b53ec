using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Menus.Concept.Input.Xml
{
	/// <summary>
	/// Converts xml files containing menu concepts to their domain object counterparts.
	/// </summary>
	public interface IMenuConceptXmlParserService
	{
		/// <summary>
		/// Parses the contents of the xml file to a menu concept.
		/// </summary>
		/// <param name="filename">The name of the physical file.</param>
		/// <returns>Menu concept instance.</returns>
		/// <exception cref="System.Xml.XmlException">Parsing failed due to invalid xml.</exception>
		/// <exception cref="System.ArgumentException">Parsing failed due to invalid input data.</exception>
		MenuConceptSet ParseFromXml(string filename);

		/// <summary>
		/// Parses the contents of the xml file to a menu concept.
		/// </summary>
		/// <param name="fileName">The name of the physical file.</param>
		/// <returns>Menu concept instance.</returns>
		/// <exception cref="System.Xml.XmlException">Paring failed due to invalid xml.</exception>
		/// <exception cref="System.ArgumentException">Parsing failed due to invalid input data.</exception>
		Task<MenuConceptSet> ParseFromXmlAsync(string fileName);

		/// <summary>
		/// Parses the contents of the xml files to menu concepts.
		/// </summary>
		/// <param name="files">The name of the physical files.</param>
		/// <returns>Menu concept instances.</returns>
		/// <exception cref="System.Xml.XmlException">Paring failed due to invalid xml.</exception>
		/// <exception cref="System.ArgumentException">Parsing failed due to invalid input data.</exception>
		Task<IEnumerable<MenuConceptSet>> ParseFromXmlAsync(IEnumerable<string> files);
	}
}
