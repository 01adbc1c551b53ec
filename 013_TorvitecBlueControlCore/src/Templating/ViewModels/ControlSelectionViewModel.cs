/*
 * Lists the controls known to the menu concept index as selectable items. When the user picks one,
 * it either opens engine selection for that control or starts template creation directly. The
 * constructor sets the title, the caption, the header and the item list straight away, so Items is
 * filled before any view binds to it. A click goes through the lazily created command, which casts
 * the item back to its control model and takes one of the two paths: navigation with the control
 * as parameter, or the template creation command.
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
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Templating.ViewModels
{
    public class ControlSelectionViewModel : PageViewModel, IItemSelectionViewModel
    {
        private readonly IMenuConceptIndex _menuConceptIndex;
        private readonly IMvxNavigationService _navigationService;

        private IReadOnlyList<ControlItemViewModel> _controls;
        private IMvxAsyncCommand<LabelItemViewModel> _itemClickResultCommand;

        public ControlSelectionViewModel(IMenuConceptIndex menuConceptIndex, IMvxNavigationService navigationService)
        {
            Guard.NotNull(menuConceptIndex, nameof(menuConceptIndex));
            Guard.NotNull(navigationService, nameof(navigationService));

            _menuConceptIndex = menuConceptIndex;
            _navigationService = navigationService;

            Title = Strings.MenuConceptSelectionTitle;
            Caption = Strings.MenuConceptControlSelectionDescription;

            HeaderViewModel = new HeaderViewModel(Title, Caption);

            PopulateControlItems();
        }

        private void PopulateControlItems()
        {
            var controls = _menuConceptIndex.Controls;

            // The projection is copied into a list once, so the items stay fixed for the life of
            // this view model even if the index changes later.
            _controls = controls.Select(c => new ControlItemViewModel(c, MenuConceptIndex.VerboseNameForControl(c))).ToList();
        }

        public IReadOnlyList<LabelItemViewModel> Items => _controls;

        public HeaderViewModel HeaderViewModel { get; }

        /// <summary>
        /// The command is created on first access and reused after that.
        /// </summary>
        public IMvxAsyncCommand<LabelItemViewModel> ItemClickResultCommand =>
            _itemClickResultCommand ?? (_itemClickResultCommand = new MvxAsyncCommand<LabelItemViewModel>(TriggerItemClickResult));

        private Task TriggerItemClickResult(LabelItemViewModel item)
        {
            // The cast relies on the clicked item coming from Items, which holds only
            // ControlItemViewModel instances.
            return CreateTemplateOrContinueWith(((ControlItemViewModel)item).Model);
        }

        private Task CreateTemplateOrContinueWith(Control control)
        {
            // Only controls with at least one listed engine go on to engine selection.
            if (_menuConceptIndex.EnginesForControl(control).Any())
            {
                return _navigationService.Navigate<EngineSelectionViewModel, Control>(control);
            }

            var command = CommandFactory.Default.Create<CreateTemplateCommand>();
            // Without an engine to choose, the identifier pairs the control with
            // WellknownEngine.Unknown.
            var identifier = new DeviceIdentifier(control, WellknownEngine.Unknown);

            return command.ExecuteAsync(identifier);
        }
    }
}
