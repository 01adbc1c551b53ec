/*
 * Wraps a TemplateConfiguration and sends save, revert and delete to the template service. Its
 * properties read from and write to that configuration, so changing Name edits the configuration
 * object that other holders also see.
 */
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Device;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Templating
{
    public class Template
    {
        private readonly ITemplateService _templateService;

        public Template(ITemplateService templateService, TemplateConfiguration configuration)
        {
            Guard.NotNull(templateService, nameof(templateService));
            Guard.NotNull(configuration, nameof(configuration));

            _templateService = templateService;
            Configuration = configuration;
        }

        public TemplateConfiguration Configuration { get; }
        public IMenuValuesSnapshot Snapshot => Configuration.MenuValues;

        public Engine Engine => Configuration.Engine;
        public Control Control => Configuration.Control;

        public uint MenuConceptVersion => Configuration.Version;

        public string Name
        {
            get => Configuration.TemplateName;
            set => Configuration.TemplateName = value;
        }


        /// <summary>
        /// A given snapshot replaces the menu values first; the whole template is then handed to
        /// the service.
        /// </summary>
        public void Save(IMenuValuesSnapshot snapshot = null)
        {
            if (snapshot != null)
            {
                Update(snapshot);
            }

            _templateService.SaveTemplate(this);
        }

        /// <summary>
        /// Copies the fields of the given configuration into the current one, then asks the service
        /// to revert this template.
        /// </summary>
        public Task Restore(TemplateConfiguration configuration)
        {
            Update(configuration);
            return _templateService.RevertTo(this);
        }

        public Task Delete()
        {
            return _templateService.Delete(Configuration);
        }

        /// <summary>
        /// Copies into the existing configuration object instead of replacing it, so references to
        /// Configuration stay valid.
        /// </summary>
        public void Update(TemplateConfiguration configuration)
        {
            Configuration.CopyFrom(configuration);
        }

        public void Update(IMenuValuesSnapshot snapshot)
        {
            Configuration.MenuValues = snapshot;
        }
    }
}
