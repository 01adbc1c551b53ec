using System.Collections.Generic;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Filters
{
    /// <summary>
    /// Wraps a <see cref="Torvitec.BlueControl.Core.Menus.Filters.IMenuFilter"/> to make it accept <see cref="Torvitec.BlueControl.Core.Menus.MenuBaseViewModel"/> items
    /// instead of <see cref="Menu"/> items.
    /// </summary>
    public class MenuViewModelFilterWrapper : IFilter<MenuBaseViewModel>
    {
        private readonly IFilter<Menu> _filter;

        public MenuViewModelFilterWrapper(IFilter<Menu> filter)
        {
            Guard.NotNull(filter, nameof(filter));
            _filter = filter;
        }

        /// <summary>
        /// Wraps a <see cref="Torvitec.BlueControl.Core.Menus.Filters.IMenuFilter"/> with a <see cref="MenuViewModelFilterWrapper"/>.
        /// </summary>
        /// <param name="filter">The filter to wrap.</param>
        /// <returns>The wrapped filter.</returns>
        public static MenuViewModelFilterWrapper Wrap(IFilter<Menu> filter)
        {
            return new MenuViewModelFilterWrapper(filter);
        }

        public IEnumerable<MenuBaseViewModel> Filter(IEnumerable<MenuBaseViewModel> items)
        {
            // Each view model is judged by its Model, so the filter logic stays defined on Menu
            // only.
            return _filter.Filter(items, vm => vm.Model);
        }

        public override string ToString()
        {
            return $"Wrapped {_filter}";
        }
    }
}
