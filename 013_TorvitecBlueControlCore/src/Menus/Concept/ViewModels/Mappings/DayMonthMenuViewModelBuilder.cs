/*
 * Builds a day-and-month menu's view model by having the container construct a
 * DayMonthMenuViewModel, with no further setup of its own.
 */
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using MvvmCross.IoC;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings
{
    public class DayMonthMenuViewModelBuilder : SimpleMenuViewModelBuilder<DayMonthMenuViewModel>
    {
        public DayMonthMenuViewModelBuilder(IMvxIoCProvider iocProvider, Menu menu)
            : base(iocProvider, menu)
        {
        }
    }
}
