/*
 * Builds a manual input menu's view model by having the container construct a
 * ManualControlViewModel, with no further setup of its own.
 */
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using MvvmCross.IoC;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings
{
    public class ManualControlViewModelBuilder: SimpleMenuViewModelBuilder<ManualControlViewModel>
    {
        public ManualControlViewModelBuilder(IMvxIoCProvider iocProvider, Menu menu)
            : base(iocProvider, menu)
        {
        }
    }
}
