/*
 * Single-menu condition that holds when the menu's value is not one of the listed values.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using System;
using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Menus.Conditions
{
    public class NotCondition : SingleCondition
    {
        public NotCondition(MenuNumber menuNumber, IEnumerable<short> values) : base(menuNumber, values) { }

        /// <summary>
        /// Only the value test is inverted; an unavailable menu or an invalid matched value still
        /// fails. With values 1 and 2, a value of 3 passes, but an unavailable menu does not.
        /// </summary>
        protected override Boolean IsMenuValueValid(MenuValue value)
        {
            return !base.IsMenuValueValid(value);
        }

        public override String ToString()
        {
            return String.Format("{0} {1} should not have a value of {2}", GetType().Name, MenuNumber, String.Join(", ", Values));
        }
    }
}
