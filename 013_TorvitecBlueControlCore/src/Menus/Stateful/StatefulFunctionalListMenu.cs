/*
 * A parameter-list menu with a value, plus factories for user actions on it. ForMenuAndValue
 * always uses the UserInitiated origin, and the two reset factories pass well-known reset values,
 * so resets built this way carry UserInitiated origin like any other chosen value.
 */
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Wellknown;

namespace Torvitec.BlueControl.Core.Menus.Stateful
{
    public class StatefulFunctionalListMenu
        : StatefulParameteredMenu<FunctionalListMenu>
    {
        /// <summary>
        /// Value is optional; null gives a menu without a current parameter.
        /// </summary>
        public StatefulFunctionalListMenu(
            FunctionalListMenu menu, ValueOrigin origin, short? value = null)
            : base(menu, origin, value)
        {
        }

        public static StatefulFunctionalListMenu ForMenuAndValue(
            FunctionalListMenu menu, short value)
        {
            return new StatefulFunctionalListMenu(
                menu, ValueOrigin.UserInitiated, value);
        }

        public static StatefulFunctionalListMenu ForRestoringFactorySettings(
            FunctionalListMenu menu)
        {
            return ForMenuAndValue(menu, WellknownParameterValues.ResetMenu.RestoreFactorySettings);
        }

        public static StatefulFunctionalListMenu ForResettingMaintenanceInterval(
            FunctionalListMenu menu)
        {
            return ForMenuAndValue(menu, WellknownParameterValues.ResetMenu.ResetMaintenanceInterval);
        }
    }
}
