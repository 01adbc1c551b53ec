/*
 * Shares templates to a target SharingApp, either as loaded Template objects or as stored
 * TemplateConfiguration records, one at a time or in batches.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Sharing;

namespace Torvitec.BlueControl.Core.Templating
{
    public interface ITemplateExportService
    {
        /// <summary>
        /// Every overload defaults the target to SharingApp.User when none is given.
        /// </summary>
        Task ShareAsync(Template template, SharingApp targetApp = SharingApp.User);
        Task ShareAsync(IEnumerable<Template> templates, SharingApp targetApp = SharingApp.User);
        Task ShareAsync(TemplateConfiguration configuration, SharingApp targetApp = SharingApp.User);
        Task ShareAsync(IEnumerable<TemplateConfiguration> configurations, SharingApp targetApp = SharingApp.User);
    }
}
