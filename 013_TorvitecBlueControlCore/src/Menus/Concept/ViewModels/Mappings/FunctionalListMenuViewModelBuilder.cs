/*
 * Builds a FunctionalListMenuViewModel and fills its MenuParameters with one ParameterViewModel
 * per model parameter, in the model's order. Each parameter is built in its own child container,
 * where the shared result and that one parameter are registered as singletons.
 */
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using MvvmCross.IoC;
using Torvitec.Core;
using Torvitec.Core.Linq;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings
{
    internal class FunctionalListMenuViewModelBuilder : IViewModelBuilder<FunctionalListMenuViewModel>
    {
        private readonly IMvxIoCProvider _iocProvider;

        public FunctionalListMenuViewModelBuilder(IMvxIoCProvider iocProvider, FunctionalListMenu menu)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(menu, nameof(menu));
            _iocProvider = iocProvider;

            Result = iocProvider.IoCConstruct<FunctionalListMenuViewModel>();
            // Runs after Result is assigned, because HydrateViewModel registers Result into each
            // child container and appends to its MenuParameters.
            menu.Parameters.Each(HydrateViewModel);
        }

        private void HydrateViewModel(Parameter parameter)
        {
            // A fresh child container per parameter keeps each Parameter registration apart, so
            // the next parameter cannot resolve the previous one.
            var subcontainer = _iocProvider.CreateChildContainer();
            subcontainer.RegisterSingleton<FunctionalListMenuViewModel>(Result);
            subcontainer.RegisterSingleton<Parameter>(parameter);

            var parameterBuilder = subcontainer.IoCConstruct<FunctionalListMenuParameterBuilder>();
            Result.MenuParameters.Add(parameterBuilder.Result);
        }

        public FunctionalListMenuViewModel Result { get; }
    }
}
