/*
 * Shares templates as one XML file. The public overloads turn a single template, a list or stored
 * configurations into a template list and a file name; configurations are loaded one at a time
 * through the template service. The private ShareAsync then pairs each template with its menu
 * concept, encodes them to XML, builds a text summary, writes the file to the cache directory and
 * queues the share on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Torvitec.BlueControl.Core.IO;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.Filter;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Sharing;
using Torvitec.BlueControl.Core.Sharing.Templates.Encode;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Base;

namespace Torvitec.BlueControl.Core.Templating
{
    public class TemplateExportService : ITemplateExportService
    {
        private readonly ISharingService _sharingService;
        private readonly IFileSystemService _fileSystem;
        private readonly IMenuConceptProviderService _menuConceptProviderService;
        private readonly ITemplateService _templateService;
        private readonly IMvxMainThreadAsyncDispatcher _mainThreadAsyncDispatcher;

        public TemplateExportService(ISharingService sharingService, IFileSystemService fileSystem, IMenuConceptProviderService menuConceptProviderService, ITemplateService templateService, IMvxMainThreadAsyncDispatcher mainThreadAsyncDispatcher)
        {
            Guard.NotNull(sharingService, nameof(sharingService));
            Guard.NotNull(fileSystem, nameof(fileSystem));
            Guard.NotNull(menuConceptProviderService, nameof(menuConceptProviderService));
            Guard.NotNull(templateService, nameof(templateService));
            Guard.NotNull(mainThreadAsyncDispatcher, nameof(mainThreadAsyncDispatcher));

            _sharingService = sharingService;
            _fileSystem = fileSystem;
            _menuConceptProviderService = menuConceptProviderService;
            _templateService = templateService;
            _mainThreadAsyncDispatcher = mainThreadAsyncDispatcher;
        }

        public Task ShareAsync(Template template, SharingApp targetApp = SharingApp.User)
        {
            Guard.NotNull(template, nameof(template));

            // A single template's file name comes from its own Name.
            return ShareAsync(new[] {template}, template.Name, targetApp);
        }

        public Task ShareAsync(IEnumerable<Template> templates, SharingApp targetApp = SharingApp.User)
        {
            Guard.ItemsNotNull(templates, nameof(templates));

            string filename = ResolveFilenameFor(templates);

            return ShareAsync(templates, filename, targetApp);
        }

        public async Task ShareAsync(TemplateConfiguration configuration, SharingApp targetApp = SharingApp.User)
        {
            Guard.NotNull(configuration, nameof(configuration));

            // Loads the stored template for the configuration, then uses the single-template path,
            // so the file is named after it.
            Template template = await _templateService.LoadTemplate(configuration).ConfigureAwait(false);
            await ShareAsync(template, targetApp).ConfigureAwait(false);
        }

        public async Task ShareAsync(IEnumerable<TemplateConfiguration> configurations, SharingApp targetApp = SharingApp.User)
        {
            Guard.ItemsNotNull(configurations, nameof(configurations));

            List<Template> templates = new List<Template>();

            // Loads one configuration at a time and keeps the input order for encoding and
            // summary.
            foreach (TemplateConfiguration configuration in configurations)
            {
                Template template = await _templateService.LoadTemplate(configuration).ConfigureAwait(false);
                templates.Add(template);
            }

            await ShareAsync(templates, targetApp).ConfigureAwait(false);
        }

        /// <summary>
        /// Encoding, summary and file writing finish before the share is queued. The dispatcher's
        /// task is not awaited and ShareFileAsync's task is discarded inside the lambda, so this
        /// method completes once the share is queued, and failures there are left to
        /// InterceptFailures.
        /// </summary>
        private async Task ShareAsync(IEnumerable<Template> templates, string filename, SharingApp targetApp = SharingApp.User)
        {
            XDocument document = await EncodeAsync(templates).ConfigureAwait(false);
            var meta = SharedTemplatesMeta.FromTemplates(templates);
            string filepath = Save(document, filename);

            _mainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(() => { _sharingService.ShareFileAsync(filepath, "text/xml", targetApp, meta); }, true).InterceptFailures();
        }

        private async Task<XDocument> EncodeAsync(IEnumerable<Template> templates)
        {
            var templateEncoder = new TemplateXmlEncoder();

            var encodableTemplates = await PrepareTemplatesForEncodingAsync(templates).ConfigureAwait(false);

            return templateEncoder.Encode(encodableTemplates);
        }

        /// <summary>
        /// Pairs each template with the latest menu concept for its engine, control and concept
        /// version, keeping input order.
        /// </summary>
        private async Task<IEnumerable<EncodableTemplate>> PrepareTemplatesForEncodingAsync(IEnumerable<Template> templates)
        {
            // Multiple TemplateConfigurations will the same MenuConcept. 
            // Cache the found MenuConcepts, do not determine the same MenuConcept for each TemplateConfiguration.

            List<MenuConcept> menuConcepts = new List<MenuConcept>();
            List<EncodableTemplate> encodableTemplates = new List<EncodableTemplate>();

            foreach (Template template in templates)
            {
                // Reuses a concept already found for the same engine, control and version; for
                // example, three templates of one device and version trigger one FindLatestAsync
                // query.
                MenuConcept menuConcept = menuConcepts.FirstOrDefault(m => m.Engine == template.Engine && m.Control == template.Control && m.Version == template.MenuConceptVersion);
                if (menuConcept == null)
                {
                    menuConcept = await _menuConceptProviderService.FindLatestAsync(new MenuConceptQuery().ForEngine(template.Engine).ForControl(template.Control).ForMenuConceptVersion(template.MenuConceptVersion)).ConfigureAwait(false);
                    menuConcepts.Add(menuConcept);
                }

                EncodableTemplate encodableTemplate = new EncodableTemplate(template, menuConcept);
                encodableTemplates.Add(encodableTemplate);
            }

            return encodableTemplates;
        }

        private string Save(XDocument document, string name)
        {
            // The template name is made safe for use as a file name, then ChangeExtension sets the
            // extension to "bluecontrol", replacing whatever follows the last dot of the safe
            // name.
            string filename = _fileSystem.Path.ChangeExtension(name.ToValidFilename("bluecontrol_template"), "bluecontrol");
            string filepath = _fileSystem.Path.Combine(_fileSystem.CacheDirectory, filename);

            // WriteAllText replaces any existing cache file with the same name, so sharing two
            // sets with the same name reuses one path.
            _fileSystem.File.WriteAllText(filepath, document.ToString());

            return filepath;
        }

        private string ResolveFilenameFor(IEnumerable<Template> templates)
        {
            // Counts once, then picks: one template gives its Name, and any other count, zero
            // included, gives the localized multiple-templates name filled with the count, for
            // example 4.
            int templateCount = templates.Count();
            if (templateCount == 1)
            {
                return templates.ElementAt(0).Name;
            }

            return Strings.LanguageBinder.GetText("template_export_multiple_templates_filename", templateCount);
        }
    }
}
