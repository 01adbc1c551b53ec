/*
 * Lists the cells passed in its parameter, filters them by a case-insensitive search query, and
 * returns the chosen cell. A click builds a result from the cell's position in the full list and
 * its text, raises it through the result parameter's event, and then closes the page. Prepare has
 * to run before the list or a click is used, because both read the cells it stores.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.App.Core.Navigation;
using Torvitec.Core;
using MvvmCross.Commands;

namespace Torvitec.App.Core.ViewModels.SimpleImageTextline;

public class SimpleImageTextlineOverviewViewModel : PageViewModel<SimpleImageTextlineViewModelResultParameter>
{
    private readonly IMvxExtendedNavigationService _navigationService;

    private IList<SimpleImageTextlineCellViewModel>? _simpleImageTextLineCells;
    private string _searchQuery = string.Empty;
    private IMvxCommand<SimpleImageTextlineCellViewModel>? _cellClickedCommand;
    private SimpleImageTextlineViewModelResultParameter? _simpleImageTextlineViewModelResultParameter;

    public IMvxCommand<SimpleImageTextlineCellViewModel> SimpleImageTextlineCellClicked =>
        _cellClickedCommand ??= new MvxAsyncCommand<SimpleImageTextlineCellViewModel>(TriggerContactCellClick);

    /// <summary>
    /// Recomputed on every read by comparing invariant-culture lowercase text: the query "an" keeps
    /// "Anna" and "Daniel", and an empty query keeps every cell. Every cell needs a non-null
    /// Textline.
    /// </summary>
    public IList<SimpleImageTextlineCellViewModel> SearchedSimpleImageTextLineCells =>
        _simpleImageTextLineCells!.Where(c => c.Textline!.ToLower(CultureInfo.InvariantCulture).Contains(SearchQuery.ToLower(CultureInfo.InvariantCulture))).ToList();
    
    public string SearchQuery
    {
        get => _searchQuery;
        set
        {
            SetProperty(ref _searchQuery, value);
            // The filtered list depends on the query, so its change is raised too.
            RaisePropertyChanged(() => SearchedSimpleImageTextLineCells);
        }
    }

    public SimpleImageTextlineOverviewViewModel(IMvxExtendedNavigationService navigationService)
    {
        Guard.NotNull(navigationService, nameof(navigationService));
        _navigationService = navigationService;
    }

    public override void Prepare(SimpleImageTextlineViewModelResultParameter parameter)
    {
        // Calling the base keeps the parameter so it can be restored with saved state.
        base.Prepare(parameter);
        _simpleImageTextlineViewModelResultParameter = parameter;
        Title = parameter?.SimpleImageTextlineParameter.Title;
        _simpleImageTextLineCells = parameter?.SimpleImageTextlineParameter.SimpleImageTextlineViewModels;
    }

    private async Task TriggerContactCellClick(SimpleImageTextlineCellViewModel viewModel)
    {
        // The index is taken from the full list, not the filtered one: with cells A, B, C and the
        // query "c", clicking C gives 2. A cell that is not in the list gives -1.
        int index =  _simpleImageTextLineCells!.IndexOf(viewModel);
        string textResult = viewModel.Textline!;
        SimpleImageTextlineResult result = new SimpleImageTextlineResult(index, textResult);
        // The result is raised before closing, so subscribers receive it while the page is still
        // open.
        _simpleImageTextlineViewModelResultParameter!.RaiseResultEvent(result);
        await _navigationService.Close(this).ConfigureAwait(false);
    }
}
