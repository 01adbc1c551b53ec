/*
 * Receives a control as its navigation parameter and lists that control's engines from the menu
 * concept index. Picking an engine runs the template creation command for that control and engine
 * pair. The constructor sets only the title and a header with an empty caption. The caption, the
 * stored control and the engine list are filled in Prepare, so Items stays null until Prepare has
 * run.
 */
using Torvitec.App.Core.Input;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing.Extensions;
using Torvitec.BlueControl.Core.Templating.Commands;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using Torvitec.Core;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;

namespace Torvitec.BlueControl.Core.Templating.ViewModels
{
    public class EngineSelectionViewModel : PageViewModel<Device.Control>, IItemSelectionViewModel
    {
        private readonly IMenuConceptIndex _menuConceptIndex;

        private Control _control;
        private IReadOnlyList<EngineItemViewModel> _engines;
        private IMvxAsyncCommand<LabelItemViewModel> _itemClickResultCommand;

        public EngineSelectionViewModel(IMenuConceptIndex menuConceptIndex)
        {
            Guard.NotNull(menuConceptIndex, nameof(menuConceptIndex));

            _menuConceptIndex = menuConceptIndex;

            Title = Strings.MenuConceptSelectionTitle;

            HeaderViewModel = new HeaderViewModel(Title, string.Empty);
        }

        public override void Prepare(Control parameter)
        {
            // The parameterless base Prepare is called here, not the overload that takes the
            // control.
            base.Prepare();

            _control = parameter;
            // Ladebrückensteuerung560 gets its own description text, and every other control gets
            // the generic one.
            Caption = _control == WellknownControl.Ladebrückensteuerung560 ?
                Strings.MenuConceptControlTypeSelectionDescription :
                Strings.MenuConceptSelectionDescription;

            // The header was built with an empty caption, so the chosen caption has to be pushed
            // into it here.
            HeaderViewModel.Caption = Caption;

            PopulateEngineItems();
        }

        private void PopulateEngineItems()
        {
            var engines = _menuConceptIndex.EnginesForControl(_control);

            // The list is built once per Prepare with each engine's display name as its label.
            _engines = engines.Select(e => new EngineItemViewModel(e, MenuConceptIndex.EngineNameOf(e))).ToList();
        }

        public IReadOnlyList<LabelItemViewModel> Items => _engines;

        public HeaderViewModel HeaderViewModel { get; }

        public IMvxAsyncCommand<LabelItemViewModel> ItemClickResultCommand =>
            _itemClickResultCommand ?? (_itemClickResultCommand = new MvxAsyncCommand<LabelItemViewModel>(TriggerItemClickResult));

        private Task TriggerItemClickResult(LabelItemViewModel item)
        {
            // The cast relies on Items holding only EngineItemViewModel instances.
            return CreateTemplate(((EngineItemViewModel)item).Model);
        }

        private Task CreateTemplate(Engine engine)
        {
            var command = CommandFactory.Default.Create<CreateTemplateCommand>();
            // _control is the value received in Prepare, so this must run after navigation has
            // prepared the page.
            var identifier = new DeviceIdentifier(_control, engine);

            return command.ExecuteAsync(identifier);
        }
    }
}
