/*
 * Combines two adjacent manual control menus into one combined view model and leaves every other
 * menu as it is.
 */
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Menus.Filters;
using Torvitec.Core;
using MvvmCross.IoC;
using MvvmCross.Localization;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Factories
{
    public class ManualControlViewModelFactory : ICombinedMenuViewModelFactory
    {
        private readonly IMvxIoCProvider _iocProvider;

        public ManualControlViewModelFactory(IMvxIoCProvider iocProvider)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));
            _iocProvider = iocProvider;
        }

        public bool Accepts(MenuBaseViewModel viewModel)
        {
            return viewModel is ManualControlViewModel;
        }

        public MenuBaseViewModel Create(MenuBaseViewModel viewModel, IMenuWorkingContext context)
        {
            Guard.NotNull(viewModel, nameof(viewModel));
            Guard.NotNull(context, nameof(context));

            // The first item passing the manual input filter is taken as the primary control;
            // First throws when there is none.
            var manualControl = (ManualControlViewModel) MenuFilters.ManualInput.ToViewModelFilter().Filter(context.MenuItems).First();
            var menus = context.MenuItems.ToList();
            var currentIndex = menus.IndexOf(viewModel);
            var nextIndex = currentIndex + 1;

            // Only that first manual control is combined, and only when the next item in the menu
            // list is another ManualControlViewModel. Example: for items [A, B], both manual
            // controls, A yields a combined model and B is returned unchanged.
            if (viewModel != manualControl || nextIndex >= menus.Count || !(menus[nextIndex] is ManualControlViewModel otherControl))
                return viewModel;

            // The services are resolved from the container, while both controls are passed in
            // directly.
            var localizationService = _iocProvider.Resolve<IMvxLanguageBinder>();
            var authorizationService = _iocProvider.Resolve<IAuthorizationService>();
            return new CombinedManualControlViewModel(localizationService, authorizationService, manualControl, otherControl);
        }
    }
}
