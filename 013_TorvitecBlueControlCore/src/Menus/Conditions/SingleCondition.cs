/*
 * Condition that holds when one menu has one of a listed set of values. IsSatisfied checks, in
 * order, that values exist, that the menu is available, and that the first value whose index maps
 * to the menu number is valid. It then defers the final test to the virtual IsMenuValueValid, so
 * subclasses can change only that step.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torvitec.BlueControl.Core.Menus.Conditions
{
    public class SingleCondition : IValueCondition
    {
        public MenuNumber MenuNumber { get; set; }

        /// <summary>
        /// Array copy of the accepted values, visible to subclasses such as NotCondition; an empty
        /// array makes the positive test always fail.
        /// </summary>
        protected short[] Values { get; }

        public SingleCondition(MenuNumber menuNumber, IEnumerable<short> values)
        {
            Guard.NotNull(values, nameof(values));

            values = Guard.ItemsNotNull(values, nameof(values));

            MenuNumber = menuNumber;
            Values = values.ToArray();
        }

        /// <summary>
        /// Convenience overload: SingleCondition(n, 2) is the same as passing a one-element list
        /// containing 2.
        /// </summary>
        public SingleCondition(MenuNumber menuNumber, short value) : this(menuNumber, new[] { value }) { }

        public bool IsSatisfied(IEnumerable<MenuValue> values, IMenuIdentifierLookup identifierLookup, IMenuAvailabilityLookup availabilityLookup)
        {
            if (values == null)
            {
                return false;
            }

            // Condition is only satisfied, if the corresponding menu is available
            if (!availabilityLookup.MenuAvailable(MenuNumber))
            {
                return false;
            }

            // Find the menu value, that could match the condition
            var matchingMenuValue = values.FirstOrDefault(v => identifierLookup.TryGetNumberAtIndex(v.Index, out var menuNumber) &&
                                                               menuNumber == MenuNumber);
            // Check the validity of the value
            if (!matchingMenuValue.IsValid)
            {
                return false;
            }

            // Check, if the found value is acceptable
            return IsMenuValueValid(matchingMenuValue);
        }

        protected virtual bool IsMenuValueValid(MenuValue value)
        {
            // Example: with values 0 and 2, a menu value of 2 satisfies the condition and 1 does
            // not.
            return Values.Contains(value.Value);
        }

        public bool DependsOn(MenuIndex menuIndex, IMenuIdentifierLookup identifierLookup)
        {
            var numberAtIndex = identifierLookup.NumberAtIndex(menuIndex);

            return numberAtIndex == MenuNumber;
        }

        public override String ToString()
        {
            return String.Format("{0} {1} should have a value of {2}", GetType().Name, MenuNumber, String.Join(", ", Values));
        }
    }
}
