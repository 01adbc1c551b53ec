/*
 * Builds a clock menu's view model by having the container construct a ClockMenuViewModel, with no
 * further setup of its own.
 */
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using MvvmCross.IoC;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings
{
    public class ClockMenuViewModelBuilder: SimpleMenuViewModelBuilder<ClockMenuViewModel>
    {
        public ClockMenuViewModelBuilder(IMvxIoCProvider iocProvider, Menu menu)
            : base(iocProvider, menu)
        {
        }
    }
}
