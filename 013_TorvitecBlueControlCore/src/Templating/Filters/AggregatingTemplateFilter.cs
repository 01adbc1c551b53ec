/*
 * Narrows the generic AggregatingFilter to template configurations so it can be used wherever an
 * ITemplateFilter is expected. Each constructor only passes its aggregation type, its child
 * filters, or both, on to the base class.
 */
using Torvitec.BlueControl.Core.Filters;

namespace Torvitec.BlueControl.Core.Templating.Filters
{
    public class AggregatingTemplateFilter : AggregatingFilter<TemplateConfiguration>, ITemplateFilter
    {
        public AggregatingTemplateFilter()
        {
        }

        public AggregatingTemplateFilter(AggregationType aggregationType)
            : base(aggregationType)
        {
        }

        public AggregatingTemplateFilter(params IFilter<TemplateConfiguration>[] filters)
            : base(filters)
        {
        }

        public AggregatingTemplateFilter(AggregationType aggregationType, params IFilter<TemplateConfiguration>[] filters)
            : base(aggregationType, filters)
        {
        }
    }
}
