/*
 * Exposes a footer view model whose type must be a BaseItemViewModel.
 */
using Torvitec.App.Core.ViewModels;

namespace Torvitec.BlueControl.Core.ViewModels
{
    public interface IFooterSupporting<T> where T: BaseItemViewModel
    {
        T FooterViewModel { get; }
    }
}
