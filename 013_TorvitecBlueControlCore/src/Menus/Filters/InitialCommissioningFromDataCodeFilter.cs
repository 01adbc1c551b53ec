/*
 * Narrows view models to the setup wizard set from MenuBaseViewModelFilters, then removes every
 * menu whose index appears among the values already filled from the data code. Indexes
 * WellknownMenuIndex.Montageart and Betriebsart are never put on the skip list, so those menus
 * stay even when already filled.
 */
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Filters;
using Torvitec.BlueControl.Core.Menus.Wellknown;
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Model;
using System.Linq;

namespace Torvitec.BlueControl.Core.Menus.Filters
{
    public class InitialCommissioningFromDataCodeFilter : IFilter<MenuBaseViewModel>
    {
        /// <summary>
        /// Starts empty so a null list of filled values skips nothing.
        /// </summary>
        private readonly IEnumerable<MenuIndex> _indexesOfMenusToSkip = new List<MenuIndex>();

        public InitialCommissioningFromDataCodeFilter(IEnumerable<MenuValue> alreadyFilledMenus)
        {
            if (alreadyFilledMenus != null)
            {
                _indexesOfMenusToSkip = alreadyFilledMenus
                                    .Select(config => new MenuIndex((byte)config.Index))
                                    .Where(id => id != new MenuIndex(WellknownMenuIndex.Montageart) &&
                                                    id != new MenuIndex(WellknownMenuIndex.Betriebsart))
                                    .ToList();
            }
        }

        public IEnumerable<MenuBaseViewModel> Filter(IEnumerable<MenuBaseViewModel> items)
        {
            // The wizard filter runs first and the skip check is applied to its output, lazily.
            return MenuBaseViewModelFilters
                .SetupWizard
                .Filter(items)
                .Where(vm => !_indexesOfMenusToSkip.Contains(vm.MenuIndex));
        }

        public override string ToString() => "Menus relevant for initial commission from data code";
    }
}
