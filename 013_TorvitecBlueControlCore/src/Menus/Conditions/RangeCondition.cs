/*
 * Condition that holds when one menu's value lies in at least one of several ranges. IsSatisfied
 * requires the menu to be available and finds the first value whose index maps to the condition's
 * menu number. It rejects that value if it is not valid, then tests it against each range.
 * DependsOn compares the menu number at an index with its own.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore;
using Torvitec.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torvitec.BlueControl.Core.Menus.Conditions
{
    public class RangeCondition : IValueCondition
    {
        public MenuNumber MenuNumber { get; set; }

        /// <summary>
        /// Copied from the constructor argument; the ranges act as alternatives, so an empty list
        /// means the condition never holds.
        /// </summary>
        private readonly List<Range<Int16>> _ranges;

        public RangeCondition(MenuNumber menuNumber, IEnumerable<Range<Int16>> ranges)
        {
            Guard.NotNull(ranges, nameof(ranges));

            ranges = Guard.ItemsNotNull(ranges, nameof(ranges));

            MenuNumber = menuNumber;

            _ranges = ranges.ToList();
        }

        public bool IsSatisfied(IEnumerable<MenuValue> values, IMenuIdentifierLookup identifierLookup, IMenuAvailabilityLookup availabilityLookup)
        {
            if (values == null)
            {
                return false;
            }

            // Range condition is only satisfied, if the corresponding menu is available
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

            // Example: ranges 0–10 and 20–30 accept a value of 25 through the second range and
            // reject 15; whether the bounds themselves count is decided by Range.Contains.
            return _ranges.Any(range => range.Contains(matchingMenuValue.Value));
        }

        public bool DependsOn(MenuIndex menuIndex, IMenuIdentifierLookup identifierLookup)
        {
            var numberAtIndex = identifierLookup.NumberAtIndex(menuIndex);

            return numberAtIndex == MenuNumber;
        }

        public override String ToString()
        {
            if (_ranges.Count == 1)
            {
                return String.Format("{0} {1} should be in range {2}", GetType().Name, MenuNumber, _ranges[0]);
            }
            else
            {
                var rangesAsString = String.Join(", ", _ranges);
                return String.Format("{0} {1} should be in a range of {2}", GetType().Name, MenuNumber, rangesAsString);
            }
        }
    }
}
