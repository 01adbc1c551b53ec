/*
 * Yields, lazily and in input order, only the menus that count as available. A menu needs a value
 * in the snapshot unless it is a manual input or functional list menu, and its own condition must
 * be null or satisfied. A parametered menu also needs at least one parameter whose condition
 * holds. The snapshot and both lookups are injected once and passed to every condition check, so
 * results reflect the snapshot's contents when the sequence is enumerated, not when Filter is
 * called.
 */
using System.Collections.Generic;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;
using System.Linq;

namespace Torvitec.BlueControl.Core.Menus.Filters
{
    public class AvailableMenuFilter : IFilter<Menu>
    {
        private readonly IMenuValuesSnapshot _snapshot;

        private readonly IMenuIdentifierLookup _identifierLookup;

        private readonly IMenuAvailabilityLookup _availabilityLookup;

        public AvailableMenuFilter(IMenuValuesSnapshot snapshot,
                                   IMenuIdentifierLookup identifierLookup,
                                   IMenuAvailabilityLookup availabilityLookup)
        {
            Guard.NotNull(snapshot, nameof(snapshot));
            Guard.NotNull(identifierLookup, nameof(identifierLookup));
            Guard.NotNull(availabilityLookup, nameof(availabilityLookup));
            
            _snapshot = snapshot;
            _identifierLookup = identifierLookup;
            _availabilityLookup = availabilityLookup;
        }

        public IEnumerable<Menu> Filter(IEnumerable<Menu> items)
        {
            foreach (var menu in items)
            {
                // A missing value drops the menu only for types that are not entered by hand; see
                // IsManualInputMenu.
                if (!_snapshot.HasMenuValueAtIndex(menu.Index))
                {
                    if (!IsManualInputMenu(menu))
                    {
                        continue;
                    }
                }

                if (!IsSatisfied(menu.Condition))
                {
                    continue;
                }

                // Any is false on an empty parameter list, so a parametered menu with no
                // parameters is always dropped.
                if (menu is IParameteredMenu listMenu &&
                    !ListMenuHasActiveParameters(listMenu))
                {
                    continue;
                }

                yield return menu;
            }
        }

        private bool IsSatisfied(Conditions.ICondition condition)
        {
            // A null condition means the menu or parameter is unrestricted.
            if (condition == null)
            {
                return true;
            }

            return condition.IsSatisfied(_snapshot, _identifierLookup, _availabilityLookup);
        }

        private bool IsManualInputMenu(Menu menu)
        {
            return menu is ManualInputMenu ||
                   menu is FunctionalListMenu;
        }

        private bool ListMenuHasActiveParameters(IParameteredMenu listMenu)
        {
            return listMenu
                .Parameters
                .Any(p => IsSatisfied(p.Condition));
        }

        public override string ToString() => "Available menus";
    }
}
