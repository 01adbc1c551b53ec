/*
 * Keeps the menus flagged for initial startup; the Where is lazy and the input is not
 * null-checked.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;

namespace Torvitec.BlueControl.Core.Menus.Filters
{
    public class SetupMenuFilter : IFilter<Menu>
    {
        public IEnumerable<Menu> Filter(IEnumerable<Menu> items) => items.Where(m => m.InitialStartup);

        public override string ToString() => "Menus relevant for initial commission";
    }
}
