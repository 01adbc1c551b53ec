/*
 * Stores TemplateConfiguration records, persisting, updating and deleting them one at a time, and
 * lists all records or those matching an engine or a name.
 */
using System.Collections.Generic;
using Torvitec.BlueControl.Core.Device;

namespace Torvitec.BlueControl.Core.Templating.Storage
{
    public interface ITemplateRepository
    {
        void Persist(TemplateConfiguration configuration);
        void Update(TemplateConfiguration configuration);
        void Delete(TemplateConfiguration configuration);

        IEnumerable<TemplateConfiguration> GetAll();
        IEnumerable<TemplateConfiguration> GetAllByEngine(Engine engine);
        IEnumerable<TemplateConfiguration> GetAllByName(string name);
    }
}
