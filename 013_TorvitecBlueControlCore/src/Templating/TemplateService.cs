/*
 * Creates, loads, saves and deletes templates, storing their configurations in a template
 * repository. Each Template is built with a reference back to this service. CreateTemplate
 * persists a fresh configuration first, then optionally gives it a unique name and initial values,
 * saving the template only when one of these was supplied. Name checks query the repository for
 * stored configurations with the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Templating.Storage;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Templating
{
    public class TemplateService : ITemplateService
    {
        private readonly ITemplateRepository _repository;

        public TemplateService(ITemplateRepository repository)
        {
            Guard.NotNull(repository, nameof(repository));
            _repository = repository;
        }

        /// <summary>
        /// The configuration is persisted before any name or values are applied. Both optional
        /// arguments may be null, in which case the template is returned without a further save.
        /// </summary>
        public async Task<Template> CreateTemplate(MenuConcept concept, IMenuValuesSnapshot initialValues = null, string name = null)
        {
            var configuration = new TemplateConfiguration(concept);
            _repository.Persist(configuration);

            var template = new Template(this, configuration);
            var didSave = false;
            if (name != null)
            {
                // If "Kitchen" and "Kitchen (1)" are already stored, the template is named
                // "Kitchen (2)".
                name = await GenerateNameForDuplicates(name).ConfigureAwait(false);
                template.Name = name;
                didSave = true;
            }

            if (initialValues != null)
            {
                template.Update(initialValues);
                didSave = true;
            }

            if (didSave)
            {
                template.Save();
            }

            // Is new template -> dirty state after saving triggers 'is new'
            template.Configuration.IsNewTemplate = true;
            return template;
        }

        /// <summary>
        /// Queries the repository once per candidate. The index starts at 1 and is always appended
        /// to the original base name, so suffixes never accumulate into "Name (1) (2)".
        /// </summary>
        private async Task<string> GenerateNameForDuplicates(string name)
        {
            var templateIndex = 1;
            var baseName = name;
            while (await IsTemplateNameAlreadyUsed(name).ConfigureAwait(false))
            {
                name = $"{baseName} ({templateIndex})";
                templateIndex++;
            }
            return name;
        }

        public Task Delete(TemplateConfiguration configuration)
        {
            Guard.NotNull(configuration, nameof(configuration));
            _repository.Delete(configuration);
            return Task.CompletedTask;
        }

        public async Task Delete(IEnumerable<TemplateConfiguration> configurations)
        {
            Guard.NotNull(configurations, nameof(configurations));
            // Each configuration is deleted through the single-item Delete. That overload
            // completes synchronously, so the deletions effectively run one after another.
            await Task.WhenAll(configurations.Select(Delete)).ConfigureAwait(false);
        }

        public Task<Template> LoadTemplate(TemplateConfiguration configuration)
        {
            Guard.NotNull(configuration, nameof(configuration));
            // The template works on a clone, so edits to it do not change the configuration
            // instance the caller passed in.
            return Task.FromResult(new Template(this, configuration.Clone()));
        }

        public Task<Template> LoadTemplateWithName(string name)
        {
            Guard.NotNull(name, nameof(name));
            // When several stored configurations share the name, only the first one returned by
            // the repository is used.
            var configuration = _repository.GetAllByName(name).FirstOrDefault();
            return Task.FromResult(new Template(this, configuration));
        }

        public void SaveTemplate(Template template)
        {
            Guard.NotNull(template, nameof(template));
            // Stamps the change time before writing the configuration to the repository.
            template.Configuration.LastChanged = DateTimeOffset.Now;
            _repository.Update(template.Configuration);
        }

        /// <summary>
        /// Writes the template's configuration back as it stands, without updating LastChanged,
        /// unlike SaveTemplate.
        /// </summary>
        public Task RevertTo(Template template)
        {
            _repository.Update(template.Configuration);
            return Task.CompletedTask;
        }

        /// <summary>
        /// True when no stored template but this same configuration, matched by Id, has this name.
        /// </summary>
        public Task<bool> IsTemplateNameUniqueOf(TemplateConfiguration config)
        {
            // Suppose two stored configurations carry this name and one of them is config itself.
            // The other has a different Id, so the result is false.
            var templates = _repository.GetAllByName(config.TemplateName).ToList();

            if (!templates.Any())
            {
                return Task.FromResult(true);
            }

            return Task.FromResult(templates.All(templateConfig => templateConfig.Id == config.Id));
        }

        public Task<bool> IsTemplateNameAlreadyUsed(string templateName)
            => Task.FromResult(_repository.GetAllByName(templateName).Any());
    }
}
