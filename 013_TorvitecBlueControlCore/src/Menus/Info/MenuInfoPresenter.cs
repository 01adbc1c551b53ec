/*
 * Answers questions about menu numbers from a MenuInfo list that is loaded once for the menu
 * concept's control, and turns the matches into combined titles, descriptions and instructions, or
 * into an alert. The constructor starts the load through IMenuInfoProvider without awaiting it.
 * Every query goes through Where, which treats a list that has not loaded as empty. Descriptions
 * and instructions pass through Combined, which joins several infos under per-number headings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Formatting;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Localization;
using MvvmCross.Navigation;

namespace Torvitec.BlueControl.Core.Menus.Info
{
    public class MenuInfoPresenter : IMenuInfoPresenter
    {
        private readonly IMvxLanguageBinder _languageBinder;
        private readonly IMvxNavigationService _navigationService;
        private readonly IMenuInfoProvider _menuInfoProvider;

        /// <summary>
        /// Null until the load finishes, then set in a single assignment, so readers see either
        /// nothing or the complete list.
        /// </summary>
        private IReadOnlyList<MenuInfo> _menuInfos;

        public MenuInfoPresenter(IMvxLanguageBinder languageBinder,
                                 IMvxNavigationService navigationService,
                                 IMenuInfoProvider menuInfoProvider,
                                 MenuConcept menuConcept)
        {
            Guard.NotNull(languageBinder, nameof(languageBinder));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(menuInfoProvider, nameof(menuInfoProvider));
            Guard.NotNull(menuConcept, nameof(menuConcept));

            _languageBinder = languageBinder;
            _navigationService = navigationService;
            _menuInfoProvider = menuInfoProvider;

            // Not awaited: the constructor returns at once, and queries made before the load
            // completes find no infos.
            LoadMenuInfosAsync(menuConcept.Control)
                .InterceptFailures();
        }


        private async Task LoadMenuInfosAsync(Control control)
        {
            var menuInfos = await _menuInfoProvider.MenuInfosForControlAsync(control)
                                                   .ConfigureAwait(false);

            _menuInfos = menuInfos;
        }

        public Boolean HasInfoFor(MenuInfoQuery query)
        {
            return Where(query).Any();
        }

        public Boolean HasInstructionsFor(MenuInfoQuery query)
        {
            // True only if a matching info has non-empty instructions; matches without
            // instructions are ignored.
            return Where(query).Any(info => !String.IsNullOrEmpty(info.Instructions));
        }

        public String InstructionsFor(MenuInfoQuery query)
        {
            // Unlike descriptions, instructions get a heading even when only one info matches.
            var allWithInstructions = Where(query).Where(info => !String.IsNullOrEmpty(info.Instructions));

            return CombinedInstructions(allWithInstructions);
        }

        public IReadOnlyList<MenuInfo> InfosFor(MenuInfoQuery query)
        {
            return Where(query).ToArray();
        }

        public String DescriptionFor(MenuInfoQuery query)
        {
            return CombinedDescription(Where(query));
        }

        public IDisposable ShowInfoFor(MenuInfoQuery query)
        {
            // Materialised once so the title and the description come from the same set of infos.
            var infos = Where(query).ToArray();

            var title = CombinedTitle(infos);
            var description = CombinedDescription(infos);

            return _navigationService.ShowAlert(title, description);
        }

        private IEnumerable<MenuInfo> Where(MenuInfoQuery query)
        {
            // Keeps the order of the loaded list, not the order of query.Numbers, and returns
            // every loaded info whose number is listed, duplicates included; an empty query
            // matches nothing.
            return (_menuInfos ?? Enumerable.Empty<MenuInfo>()).Where(info => query.Numbers.Contains(info.Number));
        }

        private String CombinedTitle(IEnumerable<MenuInfo> infos)
        {
            var numbers = infos.Select(info => info.Number).ToList();
            // Passes two resource keys to the formatter, which builds the title from the list of
            // numbers.
            var formatter = new MenuNumberListFormatter(_languageBinder, "menu_info_single", "menu_info_combined");

            return formatter.ToString(numbers);
        }

        private String CombinedDescription(IEnumerable<MenuInfo> infos)
        {
            return Combined(infos, info => info.Description);
        }

        private String CombinedInstructions(IEnumerable<MenuInfo> infos)
        {
            return Combined(infos, info => info.Instructions, titleForSingleEntries: true);
        }

        private String Combined(IEnumerable<MenuInfo> infosEnumerable,
                                Func<MenuInfo, String> textOf,
                                Boolean titleForSingleEntries = false)
        {
            // Materialised so the count check and the indexed loop below work on one evaluation of
            // the sequence.
            var infos = infosEnumerable.ToList();

            if(infos.Count == 0)
            {
                return String.Empty;
            }

            // A single info without a forced heading returns its bare text; for example, one
            // matching description yields exactly that description.
            if(infos.Count == 1 && !titleForSingleEntries)
            {
                return textOf(infos[0]);
            }

            var output = new StringBuilder();
            for(var i = 0; i < infos.Count; i++)
            {
                var info = infos[i];

                // A blank line separates entries: two infos give heading1, text1, blank, heading2,
                // text2, each line ending in a newline.
                if(i > 0)
                {
                    output.AppendLine();
                }

                // The heading is the menu_prefix text filled in with the info's number.
                var title = Strings.LanguageBinder.GetText("menu_prefix", info.Number);
                output.AppendLine(title);
                output.AppendLine(textOf(info));
            }

            return output.ToString();
        }
    }
}
