/*
 * Builds a numeric menu's view model by having the container construct a NumericMenuViewModel. Its
 * constraints and input are set up later, through the context.
 */
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using MvvmCross.IoC;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings
{
    public class NumericalInputViewModelBuilder : IViewModelBuilder<NumericMenuViewModel>
    {
        public NumericalInputViewModelBuilder(IMvxIoCProvider iocProvider, Menu menu)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Result = iocProvider.IoCConstruct<NumericMenuViewModel>();
        }

        public NumericMenuViewModel Result { get; }
    }
}
