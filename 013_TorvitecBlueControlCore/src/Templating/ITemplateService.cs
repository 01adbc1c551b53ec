/*
 * Manages templates: loads them from a configuration or by name, saves, reverts and creates them
 * from a menu concept, deletes one or many configurations, and checks that names are unique.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;

namespace Torvitec.BlueControl.Core.Templating
{
    public interface ITemplateService
    {
        Task<Template> LoadTemplate(TemplateConfiguration configuration);
        Task<Template> LoadTemplateWithName(string name);
        void SaveTemplate(Template template);
        Task RevertTo(Template template);
        /// <summary>
        /// The initial values and the name are optional and default to null.
        /// </summary>
        Task<Template> CreateTemplate(MenuConcept concept, IMenuValuesSnapshot initialValues = null, string name = null);
        Task Delete(TemplateConfiguration configuration);
        Task Delete(IEnumerable<TemplateConfiguration> configurations);

        Task<bool> IsTemplateNameUniqueOf(TemplateConfiguration config);
        Task<bool> IsTemplateNameAlreadyUsed(string templateName);
    }
}
