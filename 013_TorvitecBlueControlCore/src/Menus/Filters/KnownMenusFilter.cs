/*
 * Keeps only menu values whose index the given menu concept has a menu for, lazily and in order;
 * values for indexes the concept lacks are dropped.
 */
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.Core;
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Model;
using System.Linq;

namespace Torvitec.BlueControl.Core.Menus.Filters
{
    public class KnownMenusFilter : IFilter<MenuValue>
    {
        private readonly MenuConcept _menuConcept;
        
        public KnownMenusFilter(MenuConcept menuConcept)
        {
            Guard.NotNull(menuConcept, nameof(menuConcept));

            _menuConcept = menuConcept;
        }

        public IEnumerable<MenuValue> Filter(IEnumerable<MenuValue> items)
        {
            return items.Where(v => _menuConcept.HasMenuAtIndex(v.Index));
        }

        public override string ToString()
        {
            // Includes the concept's control, engine and version, each formatted by its own
            // ToString.
            return $"Menus known to menu concept {_menuConcept.Control} {_menuConcept.Engine} {_menuConcept.Version}";
        }
    }
}
