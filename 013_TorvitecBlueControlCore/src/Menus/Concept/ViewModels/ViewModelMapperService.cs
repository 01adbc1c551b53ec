/*
 * Converts a MenuConcept into its list of menu view models. The concept is registered in a fresh
 * child container, and MenuBaseViewModelListBuilder resolves it from there.
 */
using System.Collections.Generic;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings;
using MvvmCross.IoC;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    public class ViewModelMapperService: IViewModelMapperService
    {
        private readonly IMvxIoCProvider _defaultIocProvider;
        public ViewModelMapperService(IMvxIoCProvider defaultIocProvider)
        {
            Guard.NotNull(defaultIocProvider, nameof(defaultIocProvider));
            _defaultIocProvider = defaultIocProvider;
        }

        public IReadOnlyList<MenuBaseViewModel> FromModel(MenuConcept model)
        {
            Guard.NotNull(model, nameof(model));
            // A child container per call keeps each concept's registration out of the default
            // container and out of later calls.
            var childContainer = _defaultIocProvider.CreateChildContainer();
            childContainer.RegisterSingleton(model);
            return childContainer.IoCConstruct<MenuBaseViewModelListBuilder>().Result;
        }
    }
}
