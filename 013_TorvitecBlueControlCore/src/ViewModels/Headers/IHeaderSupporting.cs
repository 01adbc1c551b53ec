/*
 * Exposes a header view model whose type must be a BaseItemViewModel.
 */
using Torvitec.App.Core.ViewModels;

namespace Torvitec.BlueControl.Core.ViewModels.Headers
{
    public interface IHeaderSupporting<T> where T: BaseItemViewModel
    {
        T HeaderViewModel { get; }
    }
}
