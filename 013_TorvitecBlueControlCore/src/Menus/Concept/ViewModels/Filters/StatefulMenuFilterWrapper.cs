using System.Collections.Generic;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Stateful;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Filters
{
    /// <summary>
    /// Wraps a <see cref="Torvitec.BlueControl.Core.Menus.Filters.IMenuFilter"/> to make it accept <see cref="Torvitec.BlueControl.Core.Menus.Stateful.StatefulMenu"/> items
    /// instead of <see cref="Menu"/> items.
    /// </summary>
    public class StatefulMenuFilterWrapper : IFilter<StatefulMenu> 
    {
        private readonly IFilter<Menu> _filter;

        public StatefulMenuFilterWrapper(IFilter<Menu> filter)
        {
            Guard.NotNull(filter, nameof(filter));
            _filter = filter;
        }

        /// <summary>
        /// Wraps a <see cref="Torvitec.BlueControl.Core.Menus.Filters.IMenuFilter"/> with a <see cref="StatefulMenuFilterWrapper"/>.
        /// </summary>
        /// <param name="filter">The filter to wrap.</param>
        /// <returns>The wrapped filter.</returns>
        public static StatefulMenuFilterWrapper Wrap(IFilter<Menu> filter)
        {
            return new StatefulMenuFilterWrapper(filter);
        }

        public IEnumerable<StatefulMenu> Filter(IEnumerable<StatefulMenu> items)
        {
            // Each stateful menu is judged by its underlying Menu, so the same Menu filters serve
            // both item types.
            return _filter.Filter(items, sm => sm.Menu);
        }

        public override string ToString()
        {
            return $"Wrapped {_filter}";
        }
    }
}
