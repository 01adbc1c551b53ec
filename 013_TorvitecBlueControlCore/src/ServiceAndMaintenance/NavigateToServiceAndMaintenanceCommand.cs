/*
 * Opens the service and maintenance page from either an existing connection-aware context or a
 * bare device connection. A context is passed straight into the navigation request. A connection
 * goes through the base class, which loads the menu concept and then calls Navigate, where the
 * context factory builds a new service-and-maintenance context. Both routes put InitialScope into
 * the request.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BlueControl.Core.Commands;
using Torvitec.BlueControl.Core.Menus.Concept;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
    public class NavigateToServiceAndMaintenanceCommand : BaseLoadMenuConceptForDeviceCommand,
        IAsyncCommandWithResult<IConnectionAwareContext, bool>
    {
        #region Private fields

        private readonly IMvxNavigationService _navigationService;
        private readonly IContextFactory _contextFactory;

        #endregion

        #region Properties

        /// <summary>
        /// Set before execution. It is copied into each navigation request as the page's starting
        /// category.
        /// </summary>
        public ServiceAndMaintenanceCategory InitialScope { get; set; }

        #endregion

        #region Construction

        public NavigateToServiceAndMaintenanceCommand(IMvxNavigationService navigationService,
                                                      IMenuConceptProviderService menuConceptProvider,
                                                      IUserDialogs userDialogs,
                                                      IContextFactory contextFactory,
                                                      IMvxLogProvider logProvider)
            : base(menuConceptProvider, userDialogs, logProvider)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(contextFactory, nameof(contextFactory));
            _navigationService = navigationService;
            _contextFactory = contextFactory;
        }

        #endregion


        #region Execution

        /// <summary>
        /// The typed overloads delegate to the object-based base implementation, so one set of type
        /// checks decides both routes.
        /// </summary>
        public bool CanExecute(IConnectionAwareContext parameter)
        {
            return CanExecuteImpl(parameter);
        }

        public void Execute(IConnectionAwareContext parameter)
        {
            base.Execute(parameter);
        }

        public Task ExecuteAsync(IConnectionAwareContext parameter)
        {
            // The typed async entry point passes false as the base class's extra argument.
            return base.ExecuteAsync(parameter, false);
        }

        #endregion

        #region Internal

        protected override bool CanExecuteImpl(object parameter)
        {
            // Accepts only the two parameter kinds that ExecuteAsyncImpl can route. Null and any
            // other type return false.
            return parameter is IConnectionAwareContext || parameter is IDeviceConnection;
        }

        protected override Task ExecuteAsyncImpl(object parameter)
        {
            // A null parameter throws here before any routing happens.
            Guard.NotNull(parameter, nameof(parameter));

            // A ready context skips loading the menu concept. Everything else goes to the base
            // class.
            if (parameter is IConnectionAwareContext context)
                return ExecuteWithContextAsync(context);

            return base.ExecuteAsyncImpl(parameter);
        }

        protected override Task Navigate(IDeviceConnection connection, MenuConcept menuConcept)
        {
            // The context is built from the connection and the menu concept the base class loaded.
            var context = _contextFactory
                .MakeServiceAndMaintenanceContext(connection, menuConcept);
            return ExecuteWithContextAsync(context);
        }

        private Task ExecuteWithContextAsync(IConnectionAwareContext context)
        {
            var request = new ServiceAndMaintenanceViewModel.Request(context, InitialScope);
            return _navigationService.Navigate<ServiceAndMaintenanceViewModel, ServiceAndMaintenanceViewModel.Request>(request);
        }

        #endregion
    }
}
