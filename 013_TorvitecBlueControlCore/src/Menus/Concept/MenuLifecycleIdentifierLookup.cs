namespace Torvitec.BlueControl.Core.Menus.Concept
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using App.Core.BlueConnect.Api.Model;
    using Torvitec.Core;

    /// <summary>
    /// Maps between menu numbers and menu indexes using the menu concept that the lifecycle
    /// currently holds, so the results follow whichever concept is loaded.
    /// </summary>
    public class MenuLifecycleIdentifierLookup : IMenuIdentifierLookup
    {
        private readonly IMenuLifecycle _lifecycle;

        public MenuLifecycleIdentifierLookup(IMenuLifecycle lifecycle)
        {
            Guard.NotNull(lifecycle, nameof(lifecycle));

            _lifecycle = lifecycle;
        }

        /// <summary>
        /// Throws KeyNotFoundException when no menu exists at the index; use TryGetNumberAtIndex to
        /// avoid the exception.
        /// </summary>
        public MenuNumber NumberAtIndex(MenuIndex menuIndex)
        {
            if (!TryGetNumberAtIndex(menuIndex, out var menuNumber))
            {
                throw new KeyNotFoundException(string.Format("Unable to find a menu at index {0}", menuIndex));
            }

            return menuNumber;
        }

        public bool TryGetNumberAtIndex(MenuIndex menuIndex, out MenuNumber menuNumber)
        {
            var menu = _lifecycle.MenuConcept.MenuAtIndex(menuIndex);
            if (menu == null)
            {
                menuNumber = default;

                return false;
            }

            menuNumber = menu.Number;

            return true;
        }

        /// <summary>
        /// Throws KeyNotFoundException when no menu has the number; use TryGetIndexForNumber to
        /// avoid the exception.
        /// </summary>
        public MenuIndex IndexForNumber(MenuNumber menuNumber)
        {
            if (!TryGetIndexForNumber(menuNumber, out var menuIndex))
            {
                throw new KeyNotFoundException(string.Format("Unable to find a menu with number {0}", menuNumber));
            }

            return menuIndex;
        }

        public bool TryGetIndexForNumber(MenuNumber menuNumber, out MenuIndex menuIndex)
        {
            // A linear search that returns the first match, so if numbers repeat, the earliest
            // menu wins.
            var menu = _lifecycle.MenuConcept.Menus.FirstOrDefault(m => m.Number == menuNumber);
            if (menu == null)
            {
                menuIndex = default(MenuIndex);

                return false;
            }

            menuIndex = menu.Index;

            return true;
        }
    }
}
