/*
 * Builds a ListMenuViewModel and appends one ParameterViewModel per model parameter, in the
 * model's order. Each parameter is built in its own child container, where the shared result and
 * that parameter are registered as singletons.
 */
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using MvvmCross.IoC;
using Torvitec.Core;
using Torvitec.Core.Linq;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings
{
    public class ListMenuViewModelBuilder : IViewModelBuilder<ListMenuViewModel>
    {
        private readonly IMvxIoCProvider _iocProvider;

        public ListMenuViewModelBuilder(IMvxIoCProvider iocProvider, ListMenu menu)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));
            _iocProvider = iocProvider;

            Result = iocProvider.IoCConstruct<ListMenuViewModel>();
            // Must follow the Result assignment, since each hydration step registers Result and
            // adds to its MenuParameters.
            menu.Parameters.Each(HydrateViewModel);
        }

        private void HydrateViewModel(Parameter parameter)
        {
            // Each parameter gets its own child container, so its Parameter singleton does not
            // leak into the next one.
            var subcontainer = _iocProvider.CreateChildContainer();
            subcontainer.RegisterSingleton<ListMenuViewModel>(Result);
            subcontainer.RegisterSingleton<Parameter>(parameter);

            var parameterBuilder = subcontainer.IoCConstruct<ListMenuParameterBuilder>();
            Result.MenuParameters.Add(parameterBuilder.Result);
        }

        public ListMenuViewModel Result { get; }
    }
}
