/*
 * Wraps one list menu parameter in a container-built ParameterViewModel. The wrapper links back to
 * its parent list view model, which also answers its highlight queries, and it starts unselected.
 */
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using MvvmCross.IoC;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings
{
    public class ListMenuParameterBuilder : IViewModelBuilder<ParameterViewModel>
    {
        public ListMenuParameterBuilder(IMvxIoCProvider iocProvider, ListMenuViewModel parent, Parameter parameter)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));
            // The parent is checked here because it is stored both as Parent and as
            // HighlightedLookup.
            Guard.NotNull(parent, nameof(parent));
            Guard.NotNull(parameter, nameof(parameter));

            Result = iocProvider.IoCConstruct<ParameterViewModel>();
            Result.Parent = parent;
            Result.Model = parameter;
            Result.IsSelected = false;
            Result.HighlightedLookup = parent;
        }

        public ParameterViewModel Result { get; }
    }
}
