/*
 * Result parameter that also carries the title and cells the overview page shows.
 */
namespace Torvitec.App.Core.ViewModels.SimpleImageTextline;

public class SimpleImageTextlineViewModelResultParameter : BaseViewModelResultParameter<SimpleImageTextlineResult>
{
    public SimpleImageTextlineParameter? SimpleImageTextlineParameter { get; set; }
}
