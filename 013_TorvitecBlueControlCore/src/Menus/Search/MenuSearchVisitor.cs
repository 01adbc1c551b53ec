/*
 * Collects the indices of all menus that match a text query, filling them in during construction.
 * The query is upper-cased once. Each visited menu is tested against an ordered list of criteria:
 * its two-digit number, its text, the text of its parameters, and, for date-time and numeric
 * menus, the formatted value stored in the lifecycle. The first criterion that matches ends the
 * test for that menu and adds its index to MenusForQuery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Formatting;
using Torvitec.BlueControl.Core.Menus.Visitors;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Search
{
    public class MenuSearchVisitor
        : BaseMenuVisitor
    {
        private static readonly IReadOnlyList<Func<Menu, IMenuLifecycle, string, bool>> SearchCriteria =
            new List<Func<Menu, IMenuLifecycle, string, bool>>
            {
                HandleMenuNumber,
                HandleMenuNames,
                HandleParameteredMenus,
                HandleFormattedMenuValue<DateTimeMenu>,
                HandleFormattedMenuValue<NumericMenu>
            };

        private string _searchQuery;

        public HashSet<MenuIndex> MenusForQuery { get; } = new HashSet<MenuIndex>();

        public MenuSearchVisitor(string searchQuery, IMenuLifecycle lifecycle)
        {
            Guard.NotNull(searchQuery, nameof(searchQuery));
            Guard.NotNull(lifecycle, nameof(lifecycle));

            // Upper-casing here and on each candidate text makes matching case-insensitive; an
            // empty query is contained in every string, so every menu matches.
            _searchQuery = searchQuery.ToUpperInvariant();

            // Runs the visit last, because the overridden Visit reads _searchQuery, which must
            // already be set.
            Visit(lifecycle);
        }

        public override void Visit(Menu menu, IMenuLifecycle lifecycle)
        {
            Guard.NotNull(menu, nameof(menu));
            Guard.NotNull(lifecycle, nameof(lifecycle));

            // Take first search criterion that satisfies
            var matches = SearchCriteria.Any(v => v(menu, lifecycle, _searchQuery));
            if (matches)
            {
                // A HashSet, so a menu reached more than once is stored once.
                MenusForQuery.Add(menu.Index);
            }
        }

        private static bool HandleMenuNumber(Menu menu, IMenuLifecycle lifecycle, string searchQuery)
        {
            // Formats with at least two digits, so menu number 5 becomes "05" and matches both "5"
            // and "05".
            return ((byte) menu.Number).ToString("D2").Contains(searchQuery);
        }

        private static bool HandleMenuNames(Menu menu, IMenuLifecycle lifecycle, string searchQuery)
        {
            return menu.Text.ToUpperInvariant().Contains(searchQuery);
        }

        private static bool HandleParameteredMenus(Menu menu, IMenuLifecycle lifecycle, string searchQuery)
        {
            if (!(menu is IParameteredMenu paramsMenu))
            {
                return false;
            }

            foreach (var param in paramsMenu.Parameters)
            {
                if (param.Text.ToUpperInvariant().Contains(searchQuery))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool HandleFormattedMenuValue<T>(
            Menu menu, IMenuLifecycle lifecycle, string searchQuery)
                where T : Menu
        {
            if (!(menu is T specializedMenu))
            {
                return false;
            }

            // Menus without a stored value are skipped rather than formatted.
            if (!lifecycle.Values.TryGetMenuValueAtIndex(menu.Index, out var menuValue))
            {
                return false;
            }

            var formattedValue = MenuValueFormatter.Format(specializedMenu, menuValue);
            return formattedValue.ToUpperInvariant().Contains(searchQuery);
        }
    }
}
