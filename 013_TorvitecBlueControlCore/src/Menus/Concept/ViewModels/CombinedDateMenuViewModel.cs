/*
 * Presents a year menu and a day-and-month menu as one date menu. Setting the date forwards the
 * value to both child view models, which each apply their own part to their own mediator. Info and
 * the header cover both menu numbers.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    using Authorization;
    using Extensions.System;
    using Torvitec.BlueControl.Core.ViewModels;
    using Torvitec.BlueControl.Core.ViewModels.Headers;
    using Torvitec.Core;
    using Info;
    using Localization;
    using Menus.Timing;
    using MvvmCross.Commands;
    using MvvmCross.Localization;
    using MvvmCross.ViewModels;
    using System;
    using System.Globalization;

    public class CombinedDateMenuViewModel : DateTimeBaseMenuViewModel<DateTimeMenu>, ICombinedViewModel<YearMenuViewModel, DayMonthMenuViewModel>
    {
        private IMvxCommand _chooseDateCommand;

        private readonly MvxInteraction _chooseDateInteraction = new MvxInteraction();

        public CombinedDateMenuViewModel(
            IMvxLanguageBinder languageBinder,
            IAuthorizationService authorizationService,
            DayMonthMenuViewModel dayMonthMenuViewModel,
            YearMenuViewModel yearMenuViewModel) : base(languageBinder, authorizationService)
        {
            Guard.NotNull(dayMonthMenuViewModel, nameof(dayMonthMenuViewModel));
            Guard.NotNull(yearMenuViewModel, nameof(yearMenuViewModel));

            // Takes the year menu's model as its own, so MenuNumber in the title refers to the
            // year menu.
            Model = yearMenuViewModel.Model;
            FirstViewModel = yearMenuViewModel;
            SecondViewModel = dayMonthMenuViewModel;

            // Info is queried for both menus at once.
            InfoQuery = new MenuInfoQuery(new[] { FirstViewModel.MenuNumber, SecondViewModel.MenuNumber });
        }

        public override void Prepare()
        {
            base.Prepare();

            // Prepare runs the base preparation first and then replaces the title with both menu
            // numbers, for example "<year number> & <day-month number>".
            Title = LanguageBinder.GetText("menu_header", $"{MenuNumber} & {SecondViewModel.MenuNumber}");
        }

        public YearMenuViewModel FirstViewModel { get; }
        public DayMonthMenuViewModel SecondViewModel { get; }

        IMvxViewModel ICombinedViewModel.FirstViewModel => FirstViewModel;
        IMvxViewModel ICombinedViewModel.SecondViewModel => SecondViewModel;

        /// <summary>
        /// Overrides the base label and formats the date with the current culture rather than with
        /// the fixed format below.
        /// </summary>
        public override string CurrentValueLabel => DateValue.GetDate().ToString(CultureInfo.CurrentCulture);

        public IMvxInteraction ChooseDateInteraction => _chooseDateInteraction;

        public IMvxCommand ChooseDateCommand => _chooseDateCommand
                ?? (_chooseDateCommand = new MvxCommand(TriggerChooseDate));

        /// <summary>
        /// Does not use its own mediator, but hands the value to each child, which applies year or
        /// day and month respectively.
        /// </summary>
        protected override void ApplyTimestampToMediator(DateTimeOffset value)
        {
            FirstViewModel.DateValue = value;
            SecondViewModel.DateValue = value;
        }

        protected override MenuHeaderViewModel CreateHeaderViewModel()
        {
            return new MenuHeaderViewModel(Strings.MenuDate, FirstViewModel.MenuNumber, SecondViewModel.MenuNumber);
        }

        private void TriggerChooseDate()
        {
            _chooseDateInteraction.Raise();
        }

        protected override string PresentableDateTimeFormat => "dd.MM.yyyy";
    }
}
