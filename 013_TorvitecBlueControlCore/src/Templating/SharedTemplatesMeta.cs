/*
 * Produces a plain-text summary of a set of templates, built once by FromTemplates and returned
 * unchanged by ToString and TextRepresentation; the export service attaches it to the shared file.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Templating
{
    public class SharedTemplatesMeta
    {
        private readonly string _textRepresentation;

        /// <summary>
        /// A default instance carries an empty summary.
        /// </summary>
        public SharedTemplatesMeta() : this(string.Empty)
        { }

        private SharedTemplatesMeta(string textRepresentation)
        {
            _textRepresentation = textRepresentation;
        }

        public static SharedTemplatesMeta FromTemplates(IEnumerable<Template> templates)
        {
            Guard.ItemsNotNull(templates, nameof(templates));

            StringBuilder builder = new StringBuilder();

            int templatesCount = templates.Count();
            // Exactly one template gets the singular header; zero or several get the plural one.
            if (templatesCount == 1)
            {
                builder.AppendLine(Strings.TemplateExportSummarySingle);
            }
            else
            {
                builder.AppendLine(Strings.TemplateExportSummary);
            }

            foreach (Template template in templates)
            {
                // Each line looks like "    * Name (Control c, e)", with the localized word for
                // control and the template's Control and Engine values.
                builder.AppendLine($"    * {template.Name} ({Strings.Control} {template.Control}, {template.Engine})");
            }

            return new SharedTemplatesMeta(builder.ToString());
        }

        public override string ToString()
        {
            return _textRepresentation;
        }

        public string TextRepresentation => _textRepresentation;
    }
}
