/*
 * Stateful menu for parameter-list menus, whose value selects one of the menu's parameters.
 */
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;

namespace Torvitec.BlueControl.Core.Menus.Stateful
{
    public class StatefulParameteredMenu<T>
        : StatefulMenu
            where T : Menu, IParameteredMenu
    {
        public StatefulParameteredMenu(
            T menu, ValueOrigin origin, short? value = null)
                : base(menu, origin, value)
        {
        }

        /// <summary>
        /// Hides the base Menu with the typed one; the cast holds because the only constructor
        /// accepts a T.
        /// </summary>
        public new T Menu => (T) base.Menu;

        public Parameter CurrentParameter
        {
            get
            {
                if (!Value.HasValue)
                {
                    return null;
                }

                return Menu.ParameterWithValue(Value.Value);
            }
        }

        /// <summary>
        /// Falls back to None when there is no value or no parameter is returned for it.
        /// </summary>
        public ParameterFunctionalType CurrentParameterFunctionalType =>
            CurrentParameter?.FunctionalType ?? ParameterFunctionalType.None;
    }
}
