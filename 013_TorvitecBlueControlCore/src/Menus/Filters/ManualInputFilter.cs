/*
 * Keeps only ManualInputMenu instances in order, after Guard.ItemsNotNull checks the input
 * sequence; the type test itself runs lazily when the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Filters
{
    public class ManualInputFilter : IFilter<Menu>
    {
        public IEnumerable<Menu> Filter(IEnumerable<Menu> itemsEnumerable)
        {
            Guard.ItemsNotNull(itemsEnumerable, nameof(itemsEnumerable));

            return itemsEnumerable.OfType<ManualInputMenu>();
        }

        public override string ToString() => "Only menus with manual input";
    }
}
