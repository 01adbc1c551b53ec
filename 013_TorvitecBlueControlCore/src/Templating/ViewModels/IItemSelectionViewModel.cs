/*
 * Declares an MvvmCross view model with a title, a header and a read-only list of label items,
 * plus an async command that takes the clicked item.
 */
using System.Collections.Generic;
using Torvitec.App.Core.Models;
using Torvitec.BlueControl.Core.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Core.Templating.ViewModels
{
    /// <summary>
    /// Interface for view models representing item selection containers.
    /// </summary>
    public interface IItemSelectionViewModel : IMvxViewModel, ITitled, IHeaderSupporting<HeaderViewModel>
    {
        IReadOnlyList<LabelItemViewModel> Items { get; }

        IMvxAsyncCommand<LabelItemViewModel> ItemClickResultCommand { get; }
    }
}
