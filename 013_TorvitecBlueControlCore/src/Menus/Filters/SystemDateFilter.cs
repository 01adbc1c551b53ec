/*
 * Keeps only date-time menus that represent the system time; other menu types are dropped, and the
 * result is evaluated lazily on enumeration.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;

namespace Torvitec.BlueControl.Core.Menus.Filters
{
    public class SystemDateFilter : IFilter<Menu>
    {
        public IEnumerable<Menu> Filter(IEnumerable<Menu> itemsEnumerable)
        {
            return itemsEnumerable.Where(
                menu => menu is DateTimeMenu dateTime && dateTime.IsSystemTime
            );
        }

        public override string ToString() => "Is date menu for system time";
    }
}
