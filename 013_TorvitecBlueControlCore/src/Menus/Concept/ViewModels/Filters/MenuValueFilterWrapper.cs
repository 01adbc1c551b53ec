/*
 * Applies a filter written for menus to menu values by matching on menu index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Filters
{
    /// <summary>
    /// Wraps a <see cref="Torvitec.BlueControl.Core.Menus.Filters.IMenuFilter"/> to make it accept <see cref="T:Torvitec.App.Core.BlueConnect.Api.Model.MenuValue"/> items
    /// instead of <see cref="Menu"/> items.
    /// </summary>
    public class MenuValueFilterWrapper: IFilter<MenuValue>
    {
        private readonly MenuConcept _menuConcept;
        private readonly IFilter<Menu> _filter;

        public MenuValueFilterWrapper(IFilter<Menu> filter, MenuConcept menuConcept)
        {
            Guard.NotNull(filter, nameof(filter));
            Guard.NotNull(menuConcept, nameof(menuConcept));
            _filter = filter;
            _menuConcept = menuConcept;
        }

        public IEnumerable<MenuValue> Filter(IEnumerable<MenuValue> items)
        {
            // Each enumeration runs the wrapped filter over all menus of the concept and collects
            // the indices that pass. Example: if only menu 2 passes, values for menus 1, 2 and 3
            // yield just the value for 2.
            var menuIndices = new HashSet<MenuIndex>(_filter.Filter(_menuConcept.Menus).Select(menu => menu.Index));
            foreach (var item in items)
            {
                // Values keep their input order and duplicates; a value whose index has no menu in
                // the concept never passes.
                if (menuIndices.Contains(item.Index))
                {
                    yield return item;
                }
            }
        }

        public override string ToString()
        {
            return $"Wrapped {_filter}";
        }
    }
}
