/*
 * Turns a raw menu index and value into display data. It looks the menu up in the menu concept
 * given at construction, takes its number and text, and formats the value with MenuValueFormatter
 * for that same menu.
 */
using Torvitec.Core;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Formatting;
using Torvitec.App.Core.BlueConnect.Api.Model;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Support.Loading
{
    public class RepresentableMenuMapper : IPresentableMenuMapper
    {
        private readonly MenuConcept _menuConcept;

        #region Constructors
        
        public RepresentableMenuMapper(MenuConcept menuConcept)
        {
            // A null concept is rejected here, so Map can use the field without checking it.
            Guard.NotNull(menuConcept, nameof(menuConcept));
            _menuConcept = menuConcept;
        }
        
        #endregion

        #region Implementation of IPresentableMenuMapper

        /// <inheritdoc />
        public PresentableMenuInformation Map(MenuIndex menuIndex, short value)
        {
            Menu menu = _menuConcept.MenuAtIndex(menuIndex);
            var menuNumber = menu.Number;
            string menuName = menu.Text;
            // Formatting gets the whole menu, not only the value, so the same raw number can be
            // shown differently for different menus.
            string formattedValue = MenuValueFormatter.Format(menu, value);
            return new PresentableMenuInformation(menuNumber, menuName, formattedValue);
        }

        #endregion
    }
}
