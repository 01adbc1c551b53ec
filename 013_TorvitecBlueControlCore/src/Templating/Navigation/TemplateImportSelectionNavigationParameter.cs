/*
 * Navigation parameter that carries the template import items offered for selection; null is
 * rejected and the sequence is kept as given.
 */
using Torvitec.Core;
using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Templating.Navigation
{
    public class TemplateImportSelectionNavigationParameter
    {
        public TemplateImportSelectionNavigationParameter(IEnumerable<TemplateImportItem> items)
        {
            Guard.NotNull(items, nameof(items));

            this.Items = items;
        }

        public IEnumerable<TemplateImportItem> Items { get; }
    }
}
