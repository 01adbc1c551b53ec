/*
 * Lifts migration operations from a TemplateConfiguration to a whole Template. Each method passes
 * template.Configuration to the service. The update and migrate methods write the returned
 * configuration back into the same template through the shared Update helper, saving it when
 * persist is set. The sequence overload updates templates one after another, awaiting each before
 * starting the next.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.DeviceApi.Data;
using Torvitec.BlueControl.Core.Menus.Concept.Migration;
using Torvitec.BlueControl.Core.Templating;

namespace Torvitec.BlueControl.Core.Extensions
{
    public static class TemplateMigrationServiceExtensions
    {
        public static bool CanUpdate(this ITemplateMigrationService migrationService, Template template)
        {
            // Only the configuration is checked; a null template throws NullReferenceException.
            return migrationService.CanUpdate(template.Configuration);
        }

        public static bool CanUpdate(this ITemplateMigrationService migrationService,
                                     IEnumerable<Template> templates)
        {
            // The configurations are collected into a list and checked in a single service call.
            return migrationService.CanUpdate(templates.Select(t => t.Configuration).ToList());
        }

        public static bool NeedsMigration(this ITemplateMigrationService migrationService, Template template,
                                          ControlVersion version)
        {
            return migrationService.NeedsMigration(template.Configuration, version);
        }

        public static async Task<IEnumerable<Template>> UpdateAsync(this ITemplateMigrationService migrationService,
                                                                     IEnumerable<Template> templates,
                                                                     bool persist = false)
        {
            var updatedTemplates = new List<Template>();
            // Templates are awaited sequentially. If one throws, the loop stops, templates already
            // processed stay modified (and saved when persist is set), and the partial list is not
            // returned.
            foreach (var template in templates)
            {
                var updatedTemplate = await migrationService.UpdateAsync(template, persist).ConfigureAwait(false);
                updatedTemplates.Add(updatedTemplate);
            }

            return updatedTemplates;
        }

        public static async Task<Template> UpdateAsync(this ITemplateMigrationService migrationService,
                                                       Template template, bool persist = false)
        {
            // The service returns a new configuration, which Update applies to the passed
            // template, so the returned Template is the same instance the caller passed in.
            var updatedConfig = await migrationService.UpdateAsync(template.Configuration)
                                                      .ConfigureAwait(false);
            return Update(template, updatedConfig, persist);
        }

        public static async Task<Template> MigrateAsync(this ITemplateMigrationService migrationService,
                                                        Template template, uint version, bool persist = false)
        {
            // Migrates to the numeric version given, with the same write-back and optional save as
            // UpdateAsync.
            var updatedConfig = await migrationService.MigrateAsync(template.Configuration, version)
                                                      .ConfigureAwait(false);
            return Update(template, updatedConfig, persist);
        }

        public static async Task MigrateAsync(this ITemplateMigrationService migrationService,
                                              Template template, ControlVersion version, bool persist = false)
        {
            // Unlike the uint overload, this returns no template; callers see the result through
            // the instance they passed, which Update modifies in place.
            var updatedConfig = await migrationService.MigrateAsync(template.Configuration, version)
                                                      .ConfigureAwait(false);
            Update(template, updatedConfig, persist);
        }

        private static Template Update(Template template, TemplateConfiguration updatedConfig, bool persist)
        {
            // The configuration is applied before the optional save, so a saved template carries
            // the new configuration.
            template.Update(updatedConfig);
            if (persist)
            {
                template.Save(null);
            }

            return template;
        }
    }
}
