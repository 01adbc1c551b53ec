/*
 * Reads XML attributes from LINQ to XML elements, either leniently or strictly. The string reader
 * looks up the attribute and, if it is missing, reports it and returns an empty string. The
 * generic reader builds on the string reader and converts the text to T using formats that do not
 * depend on the device culture. Every failure goes to the optional XmlLogger. XmlParseException is
 * raised as well only when throwParseException is true; otherwise callers get string.Empty or
 * default(T).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Torvitec.App.Core;
using Torvitec.App.Core.IO;
using Torvitec.BlueControl.Core.Menus.Concept.Input.Localization;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.IO.Xml
{
    public static class XDocumentExtension
    {
        /// <summary>
        /// Forces "." as the decimal separator, so "1.5" converts to 1.5 even on devices whose
        /// culture uses a comma.
        /// </summary>
        private static readonly NumberFormatInfo NumberFormatInfo = new NumberFormatInfo { NumberDecimalSeparator = "." };
        /// <summary>
        /// Day.month.year, then a dash, then 24-hour time with seconds; parsed exactly with the
        /// invariant culture.
        /// </summary>
        private const string DateTimeFormat = "dd.MM.yyyy-HH:mm:ss";

        public static string Attribute(this XElement source, string target, XmlLogger errorLogger = null)
        {
            return Attribute(source, target, false, errorLogger);
        }

        public static string Attribute(this XElement source, string target, bool throwParseException, XmlLogger errorLogger = null)
        {
            var attribute = source.Attribute(target);
            if (attribute == null)
            {
                LogAndMaybeThrow($@"Attribute ""{target}"" for element ""{source.Name}"" not found at line {LineOf(source)}", throwParseException, errorLogger, new XmlAttributeNotFoundException());
                return string.Empty;
            }
            else
            {
                return attribute.Value;
            }
        }

        public static T Attribute<T>(this XElement source, string target, XmlLogger errorLogger = null)
        {
            return Attribute<T>(source, target, false, errorLogger);
        }

        public static T Attribute<T>(this XElement source, string target, bool throwParseException, XmlLogger errorLogger = null)
        {
            var value = Attribute(source, target, throwParseException, errorLogger);
            // An attribute that is present but empty also returns default(T) here, and nothing is
            // logged; a missing attribute was already logged above.
            if (value == string.Empty)
            {
                return default(T);
            }

            object val = null;
            try
            {
                if (typeof(T) == typeof(DateTimeOffset))
                {
                    val = DateTimeOffset.ParseExact(value, DateTimeFormat, CultureInfo.InvariantCulture);
                }
                else if (typeof(T).BaseType == typeof(Enum))
                {
                    // Enum.Parse also accepts numeric text, but IsDefined rejects values with no
                    // named member (for example "99" when no member equals 99), leaving val null
                    // so the check below reports it.
                    T valAsEnum = (T)Enum.Parse(typeof(T), value);

                    if (Enum.IsDefined(typeof(T), valAsEnum))
                    {
                        val = valAsEnum;
                    }
                }
                else
                {
                    val = Convert.ChangeType(value, typeof(T), NumberFormatInfo);
                }
            }
            catch (Exception e)
            {
                LogAndMaybeThrow($@"Failed to convert ""{value}"" to type ""{typeof(T).Name}"" for attribute ""{target}"" of element ""{source.Name}"" at line {LineOf(source)}", throwParseException, errorLogger, e);
                return default;
            }

            if (val == null)
            {
                LogAndMaybeThrow($@"Failed to convert ""{value}"" to type ""{typeof(T).Name}"" for attribute ""{target}"" of element ""{source.Name}"" at line {LineOf(source)}", throwParseException, errorLogger);
                return default(T);
            }

            return (T) val;
        }

        /// <summary>
        /// Logs first, including the optional exception, then throws only in strict mode; the
        /// thrown XmlParseException is built from the message alone.
        /// </summary>
        private static void LogAndMaybeThrow(string message, bool throwParseException, XmlLogger errorLogger = null, Exception e = null)
        {
            errorLogger?.LogError(e, message);
            if (throwParseException)
            {
                throw new XmlParseException(message);
            }
        }

        /// <summary>
        /// A missing attribute is logged but never thrown here, and the resulting empty string is
        /// still handed to GetText.
        /// </summary>
        public static string LocalizeAttribute(this XElement element, string attribute, IMenuConceptLocalizationService localizationService, XmlLogger errorLogger = null)
        {
            var value = Attribute(element, attribute, errorLogger);

            return localizationService.GetText(value);
        }

        public static bool IsNullOrDifferentFromTag(this XElement element, string tag)
        {
            return element == null || element.Name != tag;
        }

        /// <summary>
        /// Results are grouped by name in argument order, not document order: Elements("a", "b")
        /// yields every a child, then every b child, and repeating a name repeats its elements.
        /// </summary>
        public static IEnumerable<XElement> Elements(this XElement root, XName first, params XName[] others)
        {
            var elements = root.Elements(first).ToList();

            foreach (var name in others)
            {
                elements.AddRange(root.Elements(name));
            }

            return elements;
        }

        private static int LineOf(XElement element)
        {
            IXmlLineInfo lineInfo = element;

            if (lineInfo.HasLineInfo())
            {
                return lineInfo.LineNumber;
            }

            return 0;
        }
    }

    /// <summary>
    /// Only handed to the logger for a missing attribute; strict mode throws XmlParseException
    /// instead.
    /// </summary>
    public class XmlAttributeNotFoundException : Exception
    {
    }
}
