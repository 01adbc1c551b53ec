/*
 * Reads the xsi:noNamespaceSchemaLocation attribute from a document root and extracts the numeric
 * revision embedded in that schema file name.
 */
using System.Xml.Linq;
using Torvitec.BlueControl.Core.IO.Xml;

namespace Torvitec.BlueControl.Core.Menus.Concept.Input.Xml
{
    public static class XmlSchemaLocator
    {
        // Version information is part of schema file name
        private const string SchemaRevisionPrefix = "_v";
        private const string SchemaRevisionSuffix = ".xsd";

        public static string GetSchemaName(XDocument document)
        {
            return GetSchemaName(document.Root);
        }

        public static string GetSchemaName(XElement rootElement)
        {
            // Any failure while reading the attribute, including an XmlParseException, yields an
            // empty string instead of an exception.
            try
            {
                var schema = rootElement.GetNamespaceOfPrefix("xsi") + "noNamespaceSchemaLocation";
                return XDocumentExtension.Attribute(rootElement, schema.ToString(), true, null);
            }
            catch (XmlParseException)
            {
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        public static uint GetRevision(XDocument document)
        {
            return GetRevision(document.Root);
        }

        public static uint GetRevision(XElement rootElement)
        {
            var schemaName = GetSchemaName(rootElement);
            var splits = schemaName.Split(new[] { SchemaRevisionPrefix, SchemaRevisionSuffix }, System.StringSplitOptions.None);
            // Example: 'menu_v11.xsd' splits into 'menu', '11' and '', giving 11. An empty name, a
            // name without '.xsd', or one with a second '_v' gives a different piece count and
            // returns 0, as does a non-numeric middle piece.
            if (splits.Length != 3)
            {
                return 0;
            }
            if (uint.TryParse(splits[1], out var parsedRevision)) // [rev]
            {
                return parsedRevision;
            }
            return 0;
        }
    }
}
