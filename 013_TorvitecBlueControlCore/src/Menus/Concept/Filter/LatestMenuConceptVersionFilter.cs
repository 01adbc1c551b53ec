/*
 * Reduces the input to at most one entry, the one with the highest MenuConceptVersion. Empty input
 * gives an empty result, and because the sort is stable, a tie keeps the earliest of the tied
 * entries.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.Filter
{
    public class LatestMenuConceptVersionFilter : IFilter<MenuConceptMeta>
    {
        public IEnumerable<MenuConceptMeta> Filter(IEnumerable<MenuConceptMeta> items)
        {
            Guard.NotNull(items, nameof(items));
            return items.OrderByDescending(mc => mc.MenuConceptVersion).Take(1);
        }

        public override string ToString()
        {
            return "Latest menu concept version";
        }
    }
}
