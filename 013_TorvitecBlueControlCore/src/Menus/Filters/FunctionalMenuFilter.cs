/*
 * Keeps only FunctionalListMenu instances, lazily and in order; OfType also skips null entries,
 * since a null is never of that type.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;

namespace Torvitec.BlueControl.Core.Menus.Filters
{
    public class FunctionalMenuFilter : IFilter<Menu>
    {
        public IEnumerable<Menu> Filter(IEnumerable<Menu> itemsEnumerable) => itemsEnumerable.OfType<FunctionalListMenu>();

        public override string ToString() => "Only functional menus.";
    }
}
