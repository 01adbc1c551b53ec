/*
 * Immutably pairs a menu with an optional short value and the origin of that value; Index and
 * Number are read through from the menu.
 */
using System;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Stateful
{
    public class StatefulMenu
    {
        /// <summary>
        /// Origin defaults to System and value to none, so new StatefulMenu(menu) describes a
        /// system state without a value.
        /// </summary>
        public StatefulMenu(
            Menu menu, ValueOrigin origin = ValueOrigin.System, short? value = null)
        {
            Guard.NotNull(menu, nameof(menu));

            Menu = menu;
            Value = value;
            Origin = origin;
        }

        public MenuIndex Index => Menu.Index;

        public MenuNumber Number => Menu.Number;

        public Menu Menu { get; }

        public short? Value { get; }

        public bool HasValue => Value.HasValue;

        public ValueOrigin Origin { get; }

        public MenuValue ToMenuValue()
        {
            if (!HasValue)
            {
                throw new InvalidOperationException(
                    "Can't convert " + GetType().Name + " without a value to a MenuValue");
            }

            return new MenuValue(Index, Value.Value);
        }

        public override string ToString()
        {
            // A missing value prints as nothing after the equals sign.
            return $"{Menu.GetType().Name} {Index}={Value} ({Origin})";
        }
    }
}
