/*
 * Picks the view model for one menu from its runtime type and builds it through a matching builder
 * in a child container. Clock, year, day-month and manual input menus get simple builders, and
 * list and functional list menus get builders that also create one view model per parameter. Any
 * other menu falls back to a numeric input view model. Whatever is built then gets the menu as its
 * Model.
 */
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using MvvmCross.IoC;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings
{
    public class MenuViewModelBuilder : IViewModelBuilder<MenuBaseViewModel>
    {
        private readonly IMvxIoCProvider _iocProvider;

        public MenuViewModelBuilder(IMvxIoCProvider iocProvider, Menu menu)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));
            _iocProvider = iocProvider;


            Result = ConstructMenuViewModel(menu);
            // Model is set here for every branch, including the simple builders, which never
            // assign it themselves.
            Result.Model = menu;
        }

        public MenuBaseViewModel Result { get; }

        private MenuBaseViewModel ConstructMenuViewModel(Menu menu)
        {
            var subcontainer = _iocProvider.CreateChildContainer();
            // This registers the menu under its static type Menu, which is enough for the builders
            // that take a Menu.
            subcontainer.RegisterSingleton(menu);

            // The type tests run in order and the first match wins, so a menu matching more than
            // one type takes the earlier branch.
            if (menu is ClockMenu)
            {
                return subcontainer.IoCConstruct<ClockMenuViewModelBuilder>().Result;
            }

            if (menu is YearMenu)
            {
                return subcontainer.IoCConstruct<YearMenuViewModelBuilder>().Result;
            }

            if (menu is DayMonthMenu)
            {
                return subcontainer.IoCConstruct<DayMonthMenuViewModelBuilder>().Result;
            }

            if (menu is ManualInputMenu)
            {
                return subcontainer.IoCConstruct<ManualControlViewModelBuilder>().Result;
            }
            else if (menu is ListMenu listMenu)
            {
                // ListMenuViewModelBuilder asks for a ListMenu, which the Menu registration above
                // does not satisfy, so the cast value is registered under its own type as well.
                subcontainer.RegisterSingleton<ListMenu>(listMenu);
                return subcontainer.IoCConstruct<ListMenuViewModelBuilder>().Result;
            }
            else if (menu is FunctionalListMenu functionalListMenu)
            {
                // Same reason as for ListMenu: the builder's constructor asks for a
                // FunctionalListMenu.
                subcontainer.RegisterSingleton<FunctionalListMenu>(functionalListMenu);
                return subcontainer.IoCConstruct<FunctionalListMenuViewModelBuilder>().Result;
            }
            // Fallback for every menu that matched none of the types above.
            return subcontainer.IoCConstruct<NumericalInputViewModelBuilder>().Result;
        }
    }
}
