/*
 * Narrows menu concept metadata to entries whose Control equals the given control under ==. The
 * null check on items runs at the call, while the Where runs only when the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.Filter
{
    public class ControlFilter : IFilter<MenuConceptMeta>
    {
        private readonly Control _control;

        public ControlFilter(Control control)
        {
            _control = control;
        }

        public IEnumerable<MenuConceptMeta> Filter(IEnumerable<MenuConceptMeta> items)
        {
            Guard.NotNull(items, nameof(items));
            return items.Where(mc => mc.Control == _control);
        }

        public override string ToString()
        {
            return $"{nameof(Control)} = {_control}";
        }
    }
}
