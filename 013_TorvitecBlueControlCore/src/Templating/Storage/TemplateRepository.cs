/*
 * Keeps template configurations in the LiteDB collection handed over by the collection provider.
 * It inserts, updates and deletes by Id, and queries all templates, templates by engine, or
 * templates by exact template name.
 */
using LiteDB;
using Torvitec.Core;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Storage;
using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Templating.Storage
{
    public class TemplateRepository : ITemplateRepository
    {
        private readonly ILiteCollection<TemplateConfiguration> _collection;
        
        public TemplateRepository(IDatabaseCollectionProvider collectionProvider)
        {
            Guard.NotNull(collectionProvider, nameof(collectionProvider));

            // The collection is fetched once here and shared by every method.
            this._collection = collectionProvider.Templates;
        }
        public void Persist(TemplateConfiguration configuration)
        {
            this._collection.Insert(configuration);
        }

        public void Update(TemplateConfiguration configuration)
        {
            Guard.NotNull(configuration, nameof(configuration));

            this._collection.Update(configuration);
        }

        public void Delete(TemplateConfiguration configuration)
        {
            Guard.NotNull(configuration, nameof(configuration));

            // Only the configuration's Id is used to find the document to remove.
            this._collection.Delete(configuration.Id);
        }

        public IEnumerable<TemplateConfiguration> GetAll()
        {
            return this._collection.FindAll();
        }

        public IEnumerable<TemplateConfiguration> GetAllByEngine(Engine engine)
        {
            Guard.NotNull(engine, nameof(engine));

            // Returns the templates whose Engine equals the given engine; a null engine is
            // rejected first.
            return this._collection.Find(t => t.Engine == engine);
        }

        public IEnumerable<TemplateConfiguration> GetAllByName(string name)
        {
            Guard.NotEmpty(name, nameof(name));

            // Matching is exact equality on TemplateName, and an empty name is rejected before any
            // query runs.
            return this._collection.Find(t => t.TemplateName == name);
        }
    }
}
