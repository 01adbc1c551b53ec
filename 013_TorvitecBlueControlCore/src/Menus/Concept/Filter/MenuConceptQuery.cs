/*
 * Identity filter that returns its input as given, null included, and serves as the starting point
 * for the chained filter helpers. ToString gives the runtime type name.
 */
using System.Collections.Generic;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;

namespace Torvitec.BlueControl.Core.Menus.Concept.Filter
{
    public class MenuConceptQuery : IFilter<MenuConceptMeta>
    {
        public IEnumerable<MenuConceptMeta> Filter(IEnumerable<MenuConceptMeta> items)
        {
            return items;
        }

        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
