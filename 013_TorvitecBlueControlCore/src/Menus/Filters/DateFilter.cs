/*
 * Keeps, lazily and in order, the menus that are DateTimeMenu instances, including any type
 * derived from it; all others are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;

namespace Torvitec.BlueControl.Core.Menus.Filters
{
    public class DateFilter : IFilter<Menu>
    {
        public IEnumerable<Menu> Filter(IEnumerable<Menu> itemsEnumerable) => itemsEnumerable.Where((menu) => menu is DateTimeMenu);

        public override string ToString() => "Is date menu";
    }
}
