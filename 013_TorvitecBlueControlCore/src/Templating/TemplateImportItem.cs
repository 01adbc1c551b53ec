/*
 * Pairs a template configuration with the menu concept it belongs to; both must be non-null at
 * construction and cannot be replaced afterwards.
 */
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Templating
{
    public class TemplateImportItem
    {
        public TemplateImportItem(TemplateConfiguration configuration, MenuConcept menuConcept)
        {
            Guard.NotNull(configuration, nameof(configuration));
            Guard.NotNull(menuConcept, nameof(menuConcept));

            Configuration = configuration;
            Concept = menuConcept;
        }

        public MenuConcept Concept { get; }

        public TemplateConfiguration Configuration { get; }
    }
}
