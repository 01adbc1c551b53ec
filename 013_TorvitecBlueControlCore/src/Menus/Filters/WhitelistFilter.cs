/*
 * Passes only menus whose index is in a mutable set that can grow through Add and shrink through
 * Remove. The parameterless constructor starts with an empty set, which rejects every menu.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Filters
{
    public class WhitelistFilter : IFilter<Menu>
    {
        private readonly HashSet<MenuIndex> _whitelistedMenuIndexes;

        public WhitelistFilter()
        {
            _whitelistedMenuIndexes = new HashSet<MenuIndex>();
        }

        public WhitelistFilter(IEnumerable<MenuIndex> menuIndexes)
        {
            menuIndexes = Guard.ItemsNotNull(menuIndexes, nameof(menuIndexes));
            _whitelistedMenuIndexes = new HashSet<MenuIndex>(menuIndexes);
        }

        public void Add(IEnumerable<MenuIndex> menus)
        {
            menus = Guard.ItemsNotNull(menus, nameof(menus));

            _whitelistedMenuIndexes.UnionWith(menus);
        }

        public bool Remove(Menu menu)
        {
            Guard.NotNull(menu, nameof(menu));

            return Remove(menu.Index);
        }

        public bool Remove(MenuIndex menuIndex)
        {
            // Returns false when the index was not in the set.
            return _whitelistedMenuIndexes.Remove(menuIndex);
        }

        public IEnumerable<Menu> Filter(IEnumerable<Menu> items)
        {
            items = Guard.ItemsNotNull(items, nameof(items));

            // The Where reads the set when enumerated, so an Add or Remove made after Filter but
            // before enumeration changes the result.
            return items.Where(
                m => _whitelistedMenuIndexes.Contains(m.Index)
            );
        }

        /// <summary>
        /// Indexes appear in the enumeration order of the HashSet, not sorted.
        /// </summary>
        public override string ToString() => "Menu with index " + string.Join(", ", _whitelistedMenuIndexes);
    }
}
