/*
 * Picks the stateful functional list menus whose current parameter carries the reset action.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Stateful;
using Torvitec.Core;
using Torvitec.Core.Linq;

namespace Torvitec.BlueControl.Core.Menus.Filters
{
    public class ResetParameterFilter : IFilter<StatefulMenu>
    {
        public IEnumerable<StatefulMenu> Filter(IEnumerable<StatefulMenu> items)
        {
            Guard.ItemsNotNull(items, nameof(items));

            // Materialised once, so the emptiness check and the Where below do not enumerate the
            // input twice.
            var functionalListMenus = items.OfType<StatefulFunctionalListMenu>().ToList();
            if (functionalListMenus.IsEmpty())
            {
                return new StatefulMenu[] { };
            }

            // ToList fixes the selection at call time, so later changes to the current parameter
            // of a menu do not alter it.
            return
                functionalListMenus.Where(
                    f => f.CurrentParameter.Action == ControlAction.Reset
                ).ToList();
        }

        public override string ToString() => "Checks functional list parameter for reset action";
    }
}
