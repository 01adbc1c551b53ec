/*
 * Pairs a template with the menu concept it is encoded against, and requires both. The encoder
 * takes version, revision, control and the menu filter from the concept, not from the template.
 */
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Sharing.Templates.Encode
{
    public class EncodableTemplate
    {
        public EncodableTemplate(Template template, MenuConcept menuConcept)
        {
            Guard.NotNull(template, nameof(template));
            Guard.NotNull(menuConcept, nameof(menuConcept));
            
            Template = template;
            MenuConcept = menuConcept;
        }
        
        public Template Template { get; }
        public MenuConcept MenuConcept { get; }
    }
}
