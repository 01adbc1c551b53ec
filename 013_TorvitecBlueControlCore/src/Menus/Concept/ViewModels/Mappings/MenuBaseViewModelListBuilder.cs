/*
 * Turns every menu of a MenuConcept into a view model and keeps them in the concept's order. Each
 * menu is resolved in a child container that has only that Menu registered, and a
 * MenuViewModelBuilder picks the concrete view model type.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using MvvmCross.IoC;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings
{
    public class MenuBaseViewModelListBuilder: IViewModelBuilder<IReadOnlyList<MenuBaseViewModel>>
    {
        private readonly IMvxIoCProvider _iocProvider;

        public MenuBaseViewModelListBuilder(IMvxIoCProvider iocProvider, MenuConcept model)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(model, nameof(model));
            _iocProvider = iocProvider;

            // ToList runs the projection at once, so every menu's view model exists before the
            // constructor returns. An empty Menus gives an empty list.
            Result = model.Menus.Select(BuildMenu).ToList();
        }

        public IReadOnlyList<MenuBaseViewModel> Result { get; }

        private MenuBaseViewModel BuildMenu(Menu menu)
        {
            var subcontainer = _iocProvider.CreateChildContainer();
            // The generic argument is inferred as Menu, which satisfies the Menu parameter of
            // MenuViewModelBuilder's constructor.
            subcontainer.RegisterSingleton(menu);

            var viewmodelBuilder = subcontainer.IoCConstruct<MenuViewModelBuilder>();
            return viewmodelBuilder.Result;
        }
    }
}
