/*
 * Keeps only the menu view models whose IsAvailable flag is set, preserving their order; ToString
 * gives the filter a readable label.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Filters;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Filters
{
    public class AvailableMenuFilter : IFilter<MenuBaseViewModel>
    {
        public IEnumerable<MenuBaseViewModel> Filter(IEnumerable<MenuBaseViewModel> items)
        {
            return items.Where(menu => menu.IsAvailable);
        }
        public override string ToString()
        {
            return "Available menus";
        }
    }
}
