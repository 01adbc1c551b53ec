/*
 * Builds a year menu's view model by having the container construct a YearMenuViewModel, with no
 * further setup of its own.
 */
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using MvvmCross.IoC;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings
{
    public class YearMenuViewModelBuilder : SimpleMenuViewModelBuilder<YearMenuViewModel>
    {
        public YearMenuViewModelBuilder(IMvxIoCProvider iocProvider, Menu menu)
            : base(iocProvider, menu)
        {
        }
    }
}
