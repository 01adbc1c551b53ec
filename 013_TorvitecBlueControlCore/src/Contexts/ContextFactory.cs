/*
 * Builds the menu working contexts for initial commissioning, template creation, service and
 * maintenance, and auto-changed menus. Each public method passes a menu lifecycle and a callback
 * to IoCConstruct, which creates a child container of the injected provider and registers the
 * lifecycle. The callback then registers per-context singletons such as the connection, the
 * template or the mapped menu view models, and the context type is constructed from that child
 * container. The combined-date and manual-control detail navigations are then added to the new
 * context.
 */
using System;
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.BlueControl.Core.Commissioning;
using Torvitec.BlueControl.Core.DoP;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Factories;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings;
using Torvitec.BlueControl.Core.Menus.Conditions;
using Torvitec.BlueControl.Core.Menus.Filters;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.Storage.Restoration;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.Core;
using MvvmCross.IoC;

namespace Torvitec.BlueControl.Core.Contexts
{
    public class ContextFactory : IContextFactory
    {
        private readonly IViewModelMapperService _viewModelMapper;
        private readonly IMvxIoCProvider _ioCProvider;

        public ContextFactory(IViewModelMapperService viewModelMapper, IMvxIoCProvider ioCProvider)
        {
            Guard.NotNull(viewModelMapper, nameof(viewModelMapper));
            Guard.NotNull(ioCProvider, nameof(ioCProvider));

            _viewModelMapper = viewModelMapper;
            _ioCProvider = ioCProvider;
        }

        /// <summary>
        /// The menu concept is mapped to view models once per context and registered as
        /// IEnumerable&lt;MenuBaseViewModel&gt;. The template and dopNumber are optional and are
        /// registered only when not null.
        /// </summary>
        public IConnectionAwareContext MakeInitialCommissioningContext(IDeviceConnection deviceConnection, MenuConcept menuConcept, Template template = null, DopNumber dopNumber = null)
        {
            Guard.NotNull(deviceConnection, nameof(deviceConnection));
            Guard.NotNull(menuConcept, nameof(menuConcept));

            var lifecycle = new MenuLifecycle(menuConcept);
            return IoCConstruct<InitialCommissioningContext>(lifecycle, container =>
            {
                container.RegisterSingleton(deviceConnection);
                container.RegisterSingleton<IEnumerable<MenuBaseViewModel>>(_viewModelMapper.FromModel(menuConcept));

                if (template != null)
                {
                    container.RegisterSingleton(template);
                }

                if (dopNumber != null)
                {
                    container.RegisterSingleton(dopNumber);
                }
            });
        }

        public TemplateCreationContext MakeTemplateCreationContext(Template template, MenuConcept menuConcept)
        {
            Guard.NotNull(template, nameof(template));

            // The lifecycle starts from the template's snapshot as well as from the menu concept.
            var lifecycle = new MenuLifecycle(menuConcept, template.Snapshot);
            return IoCConstruct<TemplateCreationContext>(lifecycle, container =>
            {
                container.RegisterSingleton(template);
                container.RegisterSingleton<IEnumerable<MenuBaseViewModel>>(_viewModelMapper.FromModel(menuConcept));
            });
        }

        /// <summary>
        /// Unlike the other methods, this one takes menu view models that are already built and an
        /// existing lifecycle. The changedMenus are wrapped in a WhitelistFilter that is registered
        /// for the new context.
        /// </summary>
        public IMenuWorkingContext MakeAutoChangedMenusContext(IEnumerable<MenuBaseViewModel> menus, IEnumerable<App.Core.BlueConnect.Api.Model.MenuIndex> changedMenus, IMenuLifecycle lifecycle, IRestorePoint previousValues, IMenuWorkingContext parent = null)
        {
            // ItemsNotNull returns the sequence, which is assigned back and used from here on.
            menus = Guard.ItemsNotNull(menus, nameof(menus));
            changedMenus = Guard.ItemsNotNull(changedMenus, nameof(changedMenus));
            Guard.NotNull(previousValues, nameof(previousValues));

            var autoChangedMenusContext = IoCConstruct<AutoChangedMenusContext>(lifecycle, container =>
            {
                container.RegisterSingleton(menus);
                container.RegisterSingleton(previousValues);
                container.RegisterSingleton(new WhitelistFilter(changedMenus));
            });

            // Attached to the parent after construction; parent defaults to null.
            autoChangedMenusContext.AttachToParent(parent);
            return autoChangedMenusContext;
        }

        public IConnectionAwareContext MakeServiceAndMaintenanceContext(IDeviceConnection deviceConnection, MenuConcept menuConcept)
        {
            Guard.NotNull(deviceConnection, nameof(deviceConnection));
            Guard.NotNull(menuConcept, nameof(menuConcept));

            var lifecycle = new MenuLifecycle(menuConcept);
            return IoCConstruct<ServiceAndMaintenanceContext>(lifecycle, container =>
            {
                container.RegisterSingleton(deviceConnection);
                container.RegisterSingleton<IEnumerable<MenuBaseViewModel>>(_viewModelMapper.FromModel(menuConcept));
            });
        }

        /// <summary>
        /// A fresh child container per call keeps each context's singletons apart from the root and
        /// from other contexts, while shared services can still be resolved through the parent.
        /// </summary>
        private T IoCConstruct<T>(IMenuLifecycle lifecycle, Action<IMvxIoCProvider> registerToIoc)
            where T : class, IMenuWorkingContext
        {
            Guard.NotNull(lifecycle, nameof(lifecycle));
            Guard.NotNull(registerToIoc, nameof(registerToIoc));

            var iocChild = _ioCProvider.CreateChildContainer();
            // The lifecycle and the callback's registrations must be in place before IoCConstruct,
            // because the context's constructor dependencies are resolved from this child
            // container.
            iocChild.RegisterSingleton(lifecycle);
            registerToIoc.Invoke(iocChild);

            var context = iocChild.IoCConstruct<T>();

            AddDefaultDetailNavigations(context);
            RegisterConditionEvents(context);

            return context;
        }

        /// <summary>
        /// The factories receive the root provider, not the context's child container.
        /// </summary>
        private void AddDefaultDetailNavigations<T>(T context) where T : class, IMenuWorkingContext
        {
            context.AddDetailNavigation(new CombinedDateMenuViewModelFactory(_ioCProvider));
            context.AddDetailNavigation(new ManualControlViewModelFactory(_ioCProvider));
        }

        private void RegisterConditionEvents(IMenuWorkingContext context)
        {
            var iocConditionEventsRegistration = _ioCProvider.CreateChildContainer();
            iocConditionEventsRegistration.RegisterSingleton(context.IdentifierLookup);
        }
    }
}
