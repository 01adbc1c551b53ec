/*
 * Keeps only the menus that are FunctionalListMenu instances, subclasses included, after checking
 * the items of the sequence for null.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Filters
{
    public class ResetControlMenuFilter : IFilter<Menu>
    {
        public IEnumerable<Menu> Filter(IEnumerable<Menu> items)
        {
            Guard.ItemsNotNull(items, nameof(items));

            // OfType is lazy, so the filter runs when the result is enumerated.
            return items.OfType<FunctionalListMenu>();
        }

        public override string ToString() => "Only functional list menus";
    }
}
