/*
 * A Menu filter that returns the same sequence it receives and prints as NOOP.
 */
using System.Collections.Generic;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Filters
{
    public class NoFilter : IFilter<Menu>
    {
        public IEnumerable<Menu> Filter(IEnumerable<Menu> items)
        {
            return items;
        }

        public override string ToString()
        {
            return "NOOP";
        }
    }
}
