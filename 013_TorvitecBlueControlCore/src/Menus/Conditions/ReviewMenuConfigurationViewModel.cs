/*
 * Abstract base for menu review screens working on an IMenuWorkingContext, requiring each subclass
 * to supply a single-button footer and an asynchronous cancel command.
 */
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using MvvmCross.Commands;

namespace Torvitec.BlueControl.Core.Menus.Conditions
{
    public abstract class ReviewMenuConfigurationViewModel : BaseMenuConfigurationViewModel<IMenuWorkingContext>, IFooterSupporting<SingleButtonViewModel>
    {
        public abstract SingleButtonViewModel FooterViewModel { get; }

        public abstract IMvxAsyncCommand CancelCommand { get; }
    }
}
