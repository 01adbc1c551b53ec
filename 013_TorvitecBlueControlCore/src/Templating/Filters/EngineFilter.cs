/*
 * Template filter that keeps only the configurations whose Engine equals the engine given at
 * construction, and describes itself through ToString.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.Core;
using Torvitec.BlueControl.Core.Device;

namespace Torvitec.BlueControl.Core.Templating.Filters
{
    public class EngineFilter : ITemplateFilter
    {
        private readonly Engine _engine;

        public EngineFilter(Engine engine)
        {
            this._engine = engine;
        }

        public IEnumerable<TemplateConfiguration> Filter(IEnumerable<TemplateConfiguration> items)
        {
            // Where is deferred, so configurations are compared only when the result is
            // enumerated.
            return Guard.ItemsNotNull(items, nameof(items)).Where(i => i.Engine == this._engine);
        }

        /// <summary>
        /// Prints the word Engine, an equals sign, and the engine's own string form.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(Engine)} = {this._engine}";
        }
    }
}
