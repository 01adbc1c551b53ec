/*
 * Adapts a filter over Menu into three wrapper kinds: a view-model filter built through the static
 * Wrap factory, a value filter bound to a given MenuConcept, and a stateful menu filter. Each
 * method only forwards the filter, without null checks.
 */
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Filters;

namespace Torvitec.BlueControl.Core.Extensions
{
    public static class MenuFilterExtensions
    {
        public static MenuViewModelFilterWrapper ToViewModelFilter(this IFilter<Menu> filter)
        {
            return MenuViewModelFilterWrapper.Wrap(filter);
        }

        public static MenuValueFilterWrapper ToMenuValueFilter(this IFilter<Menu> filter, MenuConcept menuConcept)
        {
            return new MenuValueFilterWrapper(filter, menuConcept);
        }

        public static StatefulMenuFilterWrapper ToStatefulMenuFilter(this IFilter<Menu> filter)
        {
            return new StatefulMenuFilterWrapper(filter);
        }
    }
}
