/*
 * Template filter that keeps only the configurations whose Control equals the control given at
 * construction.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.Core;
using Torvitec.BlueControl.Core.Device;

namespace Torvitec.BlueControl.Core.Templating.Filters
{
    public class ControlFilter : ITemplateFilter
    {
        private readonly Control _control;

        public ControlFilter(Control control)
        {
            this._control = control;
        }

        public IEnumerable<TemplateConfiguration> Filter(IEnumerable<TemplateConfiguration> items)
        {
            // Where is deferred, so configurations are compared only when the caller enumerates
            // the result.
            return Guard.ItemsNotNull(items, nameof(items)).Where(i => i.Control == this._control);
        }
    }
}
