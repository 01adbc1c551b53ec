/*
 * Wraps one functional list menu parameter in a container-built ParameterViewModel. The wrapper
 * starts unselected, and its parent list view model also answers its highlight queries.
 */
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using MvvmCross.IoC;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings
{
    public class FunctionalListMenuParameterBuilder : IViewModelBuilder<ParameterViewModel>
    {
        public FunctionalListMenuParameterBuilder(IMvxIoCProvider iocProvider, FunctionalListMenuViewModel parent, Parameter parameter)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));

            Result = iocProvider.IoCConstruct<ParameterViewModel>();
            Result.Parent = parent;
            Result.Model = parameter;
            Result.IsSelected = false;
            // The parent doubles as the highlight lookup, so Highlighted asks the owning list view
            // model about this parameter's value.
            Result.HighlightedLookup = parent;
        }

        public ParameterViewModel Result { get; }
    }
}
