/*
 * Lists the distinct engines the index has menu concepts for under one control. It queries with a
 * filter on the control only and projects each match to its Engine, removing duplicates with
 * Engine's default equality.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Menus.Concept.Filter;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.Indexing.Extensions
{
    public static class MenuConceptIndexExtensions
    {
        public static IEnumerable<Engine> EnginesForControl(this IMenuConceptIndex menuConceptIndex, Control control)
        {
            Guard.NotNull(menuConceptIndex, nameof(menuConceptIndex));
            var filter = new MenuConceptQuery().ForControl(control);
            return menuConceptIndex.Find(filter).Select(m => m.Engine).Distinct();
        }
    }
}
