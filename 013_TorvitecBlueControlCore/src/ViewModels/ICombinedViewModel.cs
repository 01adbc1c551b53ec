/*
 * Pairs two MvvmCross view models, exposed as first and second, behind one object.
 */
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Core.ViewModels
{
    public interface ICombinedViewModel
    {
        IMvxViewModel FirstViewModel { get; }
        IMvxViewModel SecondViewModel { get; }
    }
}
