/*
 * Turns a service property history record into MenuHistoryInformation by resolving the record's
 * menu group number against the menu concept read from the lifecycle at construction. A number
 * with no matching menu yields a placeholder menu, so mapping does not fail on unknown menus.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Device.Api.Data;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Mappings {

    public class MenuHistoryMapper : IMenuHistoryMapper {
        /// <summary>
        /// Taken once in the constructor; later reads of lifecycle.MenuConcept are not repeated.
        /// </summary>
        private readonly MenuConcept _menuConcept;

        public MenuHistoryMapper(IMenuLifecycle lifecycle) {
            Guard.NotNull(lifecycle, nameof(lifecycle));

            _menuConcept = lifecycle.MenuConcept;
        }

        public MenuHistoryInformation Map(IServicePropertyHistory menuHistory) {
            Guard.NotNull(menuHistory, nameof(menuHistory));

            return new MenuHistoryInformation(ResolveReferencedMenu((MenuIndex)menuHistory.MenuGroupNumber), menuHistory);
        }

        private Menu ResolveReferencedMenu(MenuIndex index) {
            if (_menuConcept.HasMenuAtIndex(index)) {
                return _menuConcept.MenuAtIndex(index);
            }

            // The placeholder carries the index's Id as its menu number and keeps the index
            // itself, so callers still see which menu was referenced.
            return new UnknownMenu((MenuNumber)index.Id) { Index = index };
        }
    }
}
