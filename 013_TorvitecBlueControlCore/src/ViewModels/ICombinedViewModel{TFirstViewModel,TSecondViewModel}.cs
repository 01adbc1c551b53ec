/*
 * Narrows the combined view model's two members to specific MenuBaseViewModel types, and the new
 * properties hide the untyped ones from the base interface.
 */
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;

namespace Torvitec.BlueControl.Core.ViewModels
{
    public interface ICombinedViewModel<TFirstViewModel, TSecondViewModel> : ICombinedViewModel
        where TFirstViewModel : MenuBaseViewModel
        where TSecondViewModel : MenuBaseViewModel
    {
        new TFirstViewModel FirstViewModel { get; }
        new TSecondViewModel SecondViewModel { get; }
    }
}
