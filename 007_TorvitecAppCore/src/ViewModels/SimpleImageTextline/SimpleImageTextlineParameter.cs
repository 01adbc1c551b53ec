/*
 * Holds the title and cell view models that the overview page lists; both are set once in the
 * constructor.
 */
using System.Collections.Generic;

namespace Torvitec.App.Core.ViewModels.SimpleImageTextline;

public class SimpleImageTextlineParameter
{
    public string? Title { get; }
    public IList<SimpleImageTextlineCellViewModel>? SimpleImageTextlineViewModels { get; }

    public SimpleImageTextlineParameter(string? title,IList<SimpleImageTextlineCellViewModel> viewModels)
    {
        Title = title;
        SimpleImageTextlineViewModels = viewModels;
    }
}
