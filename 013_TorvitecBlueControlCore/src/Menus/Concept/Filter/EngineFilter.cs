/*
 * Keeps metadata whose Engine equals the given engine under ==. Items is checked at the call,
 * filtering waits until the result is enumerated, and ToString reports the engine the filter was
 * built with.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.Filter
{
    public class EngineFilter : IFilter<MenuConceptMeta>
    {
        private readonly Engine _engine;

        public EngineFilter(Engine engine)
        {
            _engine = engine;
        }

        public IEnumerable<MenuConceptMeta> Filter(IEnumerable<MenuConceptMeta> items)
        {
            Guard.NotNull(items, nameof(items));
            return items.Where(mc => mc.Engine == _engine);
        }

        public override string ToString()
        {
            return $"{nameof(Engine)} = {_engine}";
        }
    }
}
