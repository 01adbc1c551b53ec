/*
 * Creates a new template for a device and opens the configuration screen for it. It queries the
 * newest menu concept for the device's control, narrowed to the engine when the engine is known,
 * and builds a template from that concept. It then wraps both in a creation context whose
 * lifecycle is started with defaults. Only then does it navigate to TemplateConfigurationViewModel
 * with that context.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.Commands;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.Filter;
using Torvitec.BlueControl.Core.Templating.ViewModels;
using Torvitec.Core;
using MvvmCross.Navigation;

namespace Torvitec.BlueControl.Core.Templating.Commands
{
    public class CreateTemplateCommand : AsyncCommand<DeviceIdentifier>
    {
        private readonly IMenuConceptProviderService _menuConceptProvider;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxNavigationService _navigationService;
        private readonly ITemplateService _templateService;
        private readonly IContextFactory _contextFactory;

        public CreateTemplateCommand(IMenuConceptProviderService menuConceptProvider, IUserDialogs userDialogs,
            IMvxNavigationService navigationService, ITemplateService templateService, IContextFactory contextFactory)
        {
            _menuConceptProvider = menuConceptProvider;
            _userDialogs = userDialogs;
            _navigationService = navigationService;
            _templateService = templateService;
            _contextFactory = contextFactory;
        }

        protected override async Task ExecuteAsyncCore(DeviceIdentifier parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));

            var context = default(TemplateCreationContext);
            var filter = new MenuConceptQuery()
                .ForControl(parameter.Control);

            // With an Unknown engine, the query is filtered by control alone.
            if (parameter.Engine != WellknownEngine.Unknown)
            {
                filter = filter.ForEngine(parameter.Engine);
            }

            // The load starts before the indicator decision, so a task that has already completed
            // shows no loading indicator. Otherwise, the indicator stays up until the template and
            // context are built.
            var loadTask = _menuConceptProvider.FindLatestAsync(filter);
            using (_userDialogs.LoadingIf(!loadTask.IsCompleted, Strings.CommonLoading))
            {
                var menuConcept = await loadTask.ConfigureAwait(false);
                var template = await CreateTemplate(menuConcept).ConfigureAwait(false);

                // If loading or creation throws, the using block disposes the indicator and no
                // navigation happens.
                context = CreateContext(template, menuConcept);
            }

            // Navigation starts only after the loading indicator has been disposed.
            await _navigationService.Navigate<TemplateConfigurationViewModel, TemplateCreationContext>(context)
                .ConfigureAwait(false);
        }

        private Task<Template> CreateTemplate(MenuConcept menuConcept)
        {
            return _templateService.CreateTemplate(menuConcept);
        }

        private TemplateCreationContext CreateContext(Template template, MenuConcept menuConcept)
        {
            var context = _contextFactory.MakeTemplateCreationContext(template, menuConcept);
            // The lifecycle is started before the context is handed to navigation, so the view
            // model receives a context that has already been started.
            context.StartLifecycleWithDefaults();
            return context;
        }

    }
}
