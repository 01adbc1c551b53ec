using Torvitec.BlueControl.Core.Filters;

namespace Torvitec.BlueControl.Core.Templating.Filters
{
    /// <summary>
    /// A filter over template configurations.
    /// </summary>
    public interface ITemplateFilter : IFilter<TemplateConfiguration>
    {
    }
}
