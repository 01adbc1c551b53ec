/*
 * Brings stored template configurations to a newer or a control-specific menu concept version.
 * Version checks ask the menu concept index for the latest concept matching the configuration's
 * engine and control, optionally narrowed to a control version. The migration itself loads the
 * full target concept from the provider service. It works on a clone: menus the target lacks are
 * dropped, the remaining values are corrected by the target's conditions, and version and revision
 * are then copied from the target.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.DeviceApi.Data;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept.Filter;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.BlueControl.Core.Menus.Conditions.Visitors;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.Migration
{
    public class TemplateMigrationService : ITemplateMigrationService
    {
        private readonly IMenuConceptIndex _menuConceptIndex;
        private readonly IMenuConceptProviderService _menuConceptProviderService;

        public TemplateMigrationService(IMenuConceptIndex menuConceptIndex, IMenuConceptProviderService menuConceptProviderService)
        {
            Guard.NotNull(menuConceptIndex, nameof(menuConceptIndex));
            Guard.NotNull(menuConceptProviderService, nameof(menuConceptProviderService));
            _menuConceptIndex = menuConceptIndex;
            _menuConceptProviderService = menuConceptProviderService;
        }

        public bool CanUpdate(TemplateConfiguration configuration)
        {
            Guard.NotNull(configuration, nameof(configuration));

            var latestMenuConcept = this._menuConceptIndex.Latest(MenuConceptQueryFor(configuration));
            // Only a strictly higher concept version counts; an equal or lower version means no
            // update.
            return latestMenuConcept.MenuConceptVersion > configuration.Version;
        }

        public bool CanUpdate(IEnumerable<TemplateConfiguration> configurations)
        {
            return configurations.Any(CanUpdate);
        }

        public bool NeedsMigration(TemplateConfiguration configuration, ControlVersion version)
        {
            Guard.NotNull(configuration, nameof(configuration));

            var currentSupportedMenuConcept = this._menuConceptIndex.Latest(MenuConceptQueryFor(configuration).ForControlVersion(version));
            // Any difference counts, so a configuration newer than the control supports also needs
            // migration, which then goes down to the older version.
            return currentSupportedMenuConcept.MenuConceptVersion != configuration.Version;
        }

        public async Task<IEnumerable<TemplateConfiguration>> UpdateAsync(IEnumerable<TemplateConfiguration> configurations)
        {
            Guard.NotNull(configurations, nameof(configurations));

            /* Use caching for fast queries against MenuConceptProviderService.
             * Since we retrieve multiple MenuConcept instances here, we can take advantage
             * of the fact that multiple requests will cause deserializing the XML files repeatedly.
             * On a mobile device with multiple <50k XML files in the combined MenuConcept folders,
             * this comes with a performance penalty of up to multiple seconds.
             * Caching makes MenuConceptProviderService keep the parsed result of each XML file
             * internally instead of throwing it away immediately.
             */
            var tasks = new List<Task<TemplateConfiguration>>();
            // The tasks are awaited inside the using block, so the caching scope stays open until
            // every migration has fetched its target concept.
            using (var _ = this._menuConceptProviderService.RequestCaching())
            {
                // AddRange consumes the Select here, so each UpdateAsync call starts its work now
                // rather than later.
                tasks.AddRange(configurations.Select(this.UpdateAsync));
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }

            // Results keep the input order; configurations that needed no update are returned as
            // the same instances.
            return tasks.Select(t => t.Result).ToList();
        }

        public Task<TemplateConfiguration> UpdateAsync(TemplateConfiguration configuration)
        {
            if (!this.CanUpdate(configuration))
            {
                // Returns the passed instance itself when no newer concept exists.
                return Task.FromResult(configuration);
            }

            var latestMenuConcept = this._menuConceptIndex.Latest(MenuConceptQueryFor(configuration));
            return this.MigrateAsync(configuration, latestMenuConcept.MenuConceptVersion);
        }

        public async Task<TemplateConfiguration> MigrateAsync(TemplateConfiguration configuration, uint targetVersion)
        {
            Guard.NotNull(configuration, nameof(configuration));

            // The same version returns the input unchanged without loading any concept.
            if (configuration.Version == targetVersion)
            {
                return configuration;
            }

            // Cloning leaves the caller's configuration untouched; every change below applies to
            // the copy.
            var configToMigrate = configuration.Clone();
            var target = await this._menuConceptProviderService.FindLatestAsync(MenuConceptQueryFor(configuration).ForMenuConceptVersion(targetVersion)).ConfigureAwait(false);

            // Obsolete menus are removed before conditions run, so the condition pass receives
            // values already pruned to the target's menus.
            RemoveObsoleteMenus(configToMigrate, target);
            HandleConditions(configToMigrate, target);

            // Version and revision come from the loaded target concept, not directly from
            // targetVersion.
            configToMigrate.Version = target.Version;
            configToMigrate.Revision = target.Revision;

            return configToMigrate;
        }

        public Task<TemplateConfiguration> MigrateAsync(TemplateConfiguration configuration, ControlVersion version)
        {
            // The target is the latest concept for the given control version, so this can migrate
            // down as well as up.
            var latestMenuConceptForVersion = this._menuConceptIndex.Latest(MenuConceptQueryFor(configuration).ForControlVersion(version));
            return this.MigrateAsync(configuration, latestMenuConceptForVersion.MenuConceptVersion);
        }

        private static IFilter<MenuConceptMeta> MenuConceptQueryFor(TemplateConfiguration configuration)
        {
            return new MenuConceptQuery().ForEngine(configuration.Engine).ForControl(configuration.Control);
        }

        private static void RemoveObsoleteMenus(TemplateConfiguration configuration, MenuConcept target)
        {
            // foreach enumerates the MenuValues read at loop start, while each WithoutMenu call
            // builds on the current property value, so removals accumulate; the value part is
            // unused.
            foreach (var (index, value) in configuration.MenuValues)
            {
                if (!target.HasMenuAtIndex(index))
                {
                    IMenuValuesSnapshot cleanedValues = configuration.MenuValues.WithoutMenu(index);
                    configuration.MenuValues = cleanedValues;
                }       
            }
        }

        private static void HandleConditions(TemplateConfiguration configuration, MenuConcept target)
        {
            IMenuLifecycle menuLifecycle = new MenuLifecycle(target, configuration.MenuValues);
            // The visitor, created with ValueOrigin.Initial, walks the lifecycle built from the
            // target and the pruned values; the lifecycle's resulting values then replace
            // MenuValues.
            new ValueCorrectingConditionVisitor(ValueOrigin.Initial).Visit(menuLifecycle);

            configuration.MenuValues = menuLifecycle.Values;
        }
    }
}
