/*
 * Turns templates into an XML document with a templates root that holds one template element per
 * input. Each template's snapshot is first reduced by the concept's template-configuration menu
 * filter. The values that remain become menu elements with index and value attributes. These
 * element and attribute names are the ones TemplateXmlDecoder reads back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Filters;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Sharing.Templates.Encode
{
    public class TemplateXmlEncoder : IEncoder<EncodableTemplate, XDocument>
    {
        public XDocument Encode(EncodableTemplate input)
        {
            Guard.NotNull(input, nameof(input));
            // Wrapping the single input keeps the same templates root, so one template and many
            // encode in the same shape.
            return Encode(new[] {input});
        }

        public XDocument Encode(IEnumerable<EncodableTemplate> input)
        {
            Guard.ItemsNotNull(input, nameof(input));
            
            var templates = new XElement("templates", input.Select(MakeXmlTemplate));
            return new XDocument(templates);
        }

        private XElement MakeXmlTemplate(EncodableTemplate encodableTemplate)
        {
            var template = encodableTemplate.Template;
            var menuConcept = encodableTemplate.MenuConcept;

            // Only menu values that pass this filter are written: a snapshot of five values of
            // which two pass yields two menu children.
            var filter = MenuFilters.TemplateConfiguration.ToMenuValueFilter(menuConcept);
            var filteredSnapshot = template.Snapshot.ApplyFilter(filter);
            
            var xmlTemplate = new XElement("template", filteredSnapshot.Select(MakeXmlMenu));
            xmlTemplate.SetAttributeValue("name", template.Name);
            xmlTemplate.SetAttributeValue("engine", template.Engine.ToString());
            // Version, revision and control are taken from the menu concept.
            xmlTemplate.SetAttributeValue("version", menuConcept.Version);
            xmlTemplate.SetAttributeValue("revision", menuConcept.Revision);
            xmlTemplate.SetAttributeValue("control", menuConcept.Control.ToString());
            return xmlTemplate;
        }

        private XElement MakeXmlMenu(MenuValue value)
        {
            var menu = new XElement("menu");
            menu.SetAttributeValue("index", value.Index);
            menu.SetAttributeValue("value", value.Value);
            return menu;
        }
    }
}
