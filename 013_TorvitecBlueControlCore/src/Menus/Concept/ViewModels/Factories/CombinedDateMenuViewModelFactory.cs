/*
 * Merges a year menu and a day-month menu that sit next to each other into one combined date view
 * model. Whichever of the two is passed in, its partner is looked up among the context's menu
 * items at a neighbouring index. Both are registered in a child IoC container, so the combined
 * view model is constructed with exactly these two.
 */
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.Core;
using MvvmCross.IoC;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Factories
{
    public class CombinedDateMenuViewModelFactory : ICombinedMenuViewModelFactory
    {
        private readonly IMvxIoCProvider _iocProvider;

        public CombinedDateMenuViewModelFactory(IMvxIoCProvider iocProvider)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));
            _iocProvider = iocProvider;
        }

        public bool Accepts(MenuBaseViewModel viewModel)
        {
            if (viewModel is YearMenuViewModel || viewModel is DayMonthMenuViewModel)
                return true;

            return false;
        }

        public MenuBaseViewModel Create(MenuBaseViewModel viewModel, IMenuWorkingContext context)
        {
            YearMenuViewModel yearVm;
            DayMonthMenuViewModel dayMonthVm;
            switch (viewModel)
            {
                case YearMenuViewModel yearMenu:
                    yearVm = yearMenu;
                    // Example: a year menu at index 5 pairs with the first day-month menu found at
                    // index 4 or 6.
                    dayMonthVm = FindNearbyMenuViewModel<DayMonthMenuViewModel>(viewModel.MenuIndex, context);
                    break;
                case DayMonthMenuViewModel dayMonthMenu:
                    yearVm = FindNearbyMenuViewModel<YearMenuViewModel>(viewModel.MenuIndex, context);
                    dayMonthVm = dayMonthMenu;
                    break;
                default:
                    return null;
            } 

            var childIocProvider = _iocProvider.CreateChildContainer();
            childIocProvider.RegisterSingleton(yearVm);
            childIocProvider.RegisterSingleton(dayMonthVm);
            var combined = childIocProvider.IoCConstruct<CombinedDateMenuViewModel>();
            combined.Prepare(context);
            // The combined model takes its timestamp mediator from the year menu, after Prepare
            // has run.
            combined.TimestampMediator = yearVm.TimestampMediator;
            return combined;
        }

        private static TViewModel FindNearbyMenuViewModel<TViewModel>(MenuIndex nearTo, IMenuWorkingContext context)
            where TViewModel: MenuBaseViewModel
        {
            var previousIndex = nearTo - 1;
            var nextIndex = nearTo + 1;
            // First throws InvalidOperationException when no menu of the requested type sits
            // directly before or after nearTo.
            return context.MenuItems.OfType<TViewModel>().First(vm => vm.MenuIndex == previousIndex || vm.MenuIndex == nextIndex);
        }
    }
}
