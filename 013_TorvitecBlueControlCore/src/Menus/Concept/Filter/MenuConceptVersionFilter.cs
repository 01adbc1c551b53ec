/*
 * Keeps metadata whose MenuConceptVersion equals the given unsigned number exactly; for example, 3
 * keeps only version 3 entries. Items is checked at the call, matching waits until enumeration,
 * and ToString shows the property name with the value.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.Filter
{
    public class MenuConceptVersionFilter : IFilter<MenuConceptMeta>
    {
        private readonly uint _menuConceptVersion;

        public MenuConceptVersionFilter(uint menuConceptVersion)
        {
            _menuConceptVersion = menuConceptVersion;
        }

        public IEnumerable<MenuConceptMeta> Filter(IEnumerable<MenuConceptMeta> items)
        {
            Guard.NotNull(items, nameof(items));
            return items.Where(mc => mc.MenuConceptVersion == _menuConceptVersion);
        }

        public override string ToString()
        {
            return $"{nameof(MenuConceptMeta.MenuConceptVersion)} = {_menuConceptVersion}";
        }
    }
}
