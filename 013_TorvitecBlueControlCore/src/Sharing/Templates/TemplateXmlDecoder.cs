/*
 * Reads a shared XML stream back into template configurations. The stream is parsed first, then
 * each template element under the root is mapped to a TemplateConfiguration built from its
 * attributes and menu children. XML syntax errors and XmlParseException are rethrown as
 * ParseTemplateException. Control and engine strings are parsed by their FromString methods and,
 * when that throws ArgumentException, looked up through MenuConceptIndex instead. Each decoded
 * template is marked new and stamped with the current time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.IO.Xml;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Sharing.Exceptions;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.Core;
using XmlParseException = Torvitec.BlueControl.Core.IO.Xml.XmlParseException;

namespace Torvitec.BlueControl.Core.Sharing.Templates
{
    public static class TemplateXmlDecoder
    {
        /// <summary>
        /// Used for the control attribute when a template element omits it.
        /// </summary>
        private static readonly Device.Control FallbackControl = WellknownControl.Torsteuerung560;

        public static IEnumerable<TemplateConfiguration> Decode(Stream encodedTemplate)
        {
            Guard.NotNull(encodedTemplate, nameof(encodedTemplate));
            return Decode(ParseXml(encodedTemplate));
        }
        
        private static IEnumerable<TemplateConfiguration> Decode(XDocument document)
        {
            try
            {
                // ToList forces the lazy Select in DecodeTemplates to run here, inside the try, so
                // an XmlParseException raised while reading an element is converted. Without it,
                // the exception would surface later in the caller's enumeration.
                return DecodeTemplates(document).ToList();
            }
            catch (XmlParseException e)
            {
                throw new ParseTemplateException(e.Message);
            }
        }

        private static IEnumerable<TemplateConfiguration> DecodeTemplates(XDocument xmlDocument)
        {
            if (xmlDocument.Root == null)
            {
                throw new ParseTemplateException("Root not found.");
            }

            // Only direct template children of the root are read; a root with none yields an empty
            // list, not an error.
            return xmlDocument.Root.Elements("template").Select(DecodeTemplate);
        }

        private static TemplateConfiguration DecodeTemplate(XElement templateElement)
        {
            var name = templateElement.Attribute("name")?.Value;
            var engine = templateElement.Attribute("engine")?.Value;
            var version = templateElement.Attribute<uint>("version");
            var revision = templateElement.Attribute<uint>("revision");
            var control = templateElement.Attribute("control")?.Value ?? FallbackControl.ToString();
            
            // Name and engine are mandatory: a missing one aborts the whole decode, because the
            // exception escapes the list being built.
            if (name == null)
                throw new ParseTemplateException("Failed reading root attribute name");
            if (engine == null)
                throw new ParseTemplateException("Failed reading root attribute engine");

            // Descendants matches menu elements at any depth under the template, not only direct
            // children.
            var values = DecodeMenuValues(templateElement.Descendants("menu").Select(item => item));

            // Example: if Control.FromString throws ArgumentException for the control text, the
            // same text is looked up with MenuConceptIndex.ControlFor under the fixed category
            // string. Exceptions of other types are not caught.
            var decodedControl = TryParseWithFallback(control, Device.Control.FromString, key => MenuConceptIndex.ControlFor("doorcontrol", key));
            var decodedEngine = TryParseWithFallback(engine, Device.Engine.FromString, MenuConceptIndex.EngineFor);
            
            var template = new TemplateConfiguration(decodedControl, decodedEngine, revision, version, name, values)
            {
                IsNewTemplate = true
            };
            // Created and LastChanged share one timestamp, so the imported template begins with no
            // change recorded after its creation.
            template.LastChanged = template.Created = DateTimeOffset.Now;
            return template;
        }

        private static XDocument ParseXml(Stream encodedTemplate)
        {
            try
            {
                // DTDs are skipped and no resolver is set, so the reader fetches no external
                // entities or documents.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (var reader = XmlReader.Create(encodedTemplate, settings))
                {
                    return XDocument.Load(reader);
                }
            }
            catch (System.Xml.XmlException e)
            {
                throw new ParseTemplateException("Invalid xml format.", e);
            }
        }

        private static MenuValuesSnapshot DecodeMenuValues(IEnumerable<XElement> menus)
        {
            List<MenuValue> list = new List<MenuValue>();
            foreach (XElement menu in menus)
            {
                // The index is read as a byte and the value as a signed 16-bit number, the same
                // ranges MenuValuesSnapshotMapping uses in storage.
                byte index = menu.Attribute<byte>("index");
                short value = menu.Attribute<short>("value");
                MenuValue item = new MenuValue((MenuIndex)index, value);
                list.Add(item);
                Console.WriteLine(item.ToString());
            }
            return new MenuValuesSnapshot(list);
        }

        /// <summary>
        /// Only ArgumentException from the getter triggers the fallback. Anything the fallback
        /// itself throws propagates.
        /// </summary>
        private static T TryParseWithFallback<T>(string key, Func<string,T> getter, Func<string,T> fallback)
        {
            try
            {
                return getter(key);
            }
            catch (System.ArgumentException)
            {
                return fallback(key);
            }
        }
    }
}
