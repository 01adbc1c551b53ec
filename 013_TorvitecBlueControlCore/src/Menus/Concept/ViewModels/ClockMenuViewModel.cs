/*
 * View model for a time-of-day menu. Changes flow through the timestamp mediator as a single clock
 * component of hour and minute.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    using Authorization;
    using Localization;
    using Menus.Timing;
    using MvvmCross.Commands;
    using MvvmCross.Localization;
    using MvvmCross.ViewModels;
    using System;
    using System.Collections.Generic;

    public class ClockMenuViewModel : DateTimeBaseMenuViewModel<ClockMenu>
    {
        private IMvxCommand _chooseTimeCommand;

        private readonly MvxInteraction _chooseTimeInteraction = new MvxInteraction();

        public ClockMenuViewModel(IMvxLanguageBinder languageBinder, IAuthorizationService authorizationService) : base(languageBinder, authorizationService)
        {
        }

        protected override string PresentableDateTimeFormat => "HH:mm";

        public TimeSpan UwpTimePickerTimeSpan
        {
            // Seconds are dropped, so 14:30:45 is shown as 14:30:00.
            get => new TimeSpan(DateValue.Hour, DateValue.Minute, 0);
            set
            {
                // Keeps the current date and replaces the time of day with the picked span.
                DateValue = DateValue.Date + value;
            }
        }

        public virtual short PersistableValue
        {
            // Encodes the time as hours times 100 plus minutes: 14:30 gives 1430.
            get { return (short)(DateValue.Hour * 100 + DateValue.Minute); }
        }

        public IMvxInteraction ChooseTimeInteraction => _chooseTimeInteraction;

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public IMvxCommand ChooseTimeCommand =>
            _chooseTimeCommand
                ?? (_chooseTimeCommand = new MvxCommand(OnChooseTime));

        protected override IEnumerable<TimestampComponent> TimestampComponentsToApply(DateTimeOffset value)
        {
            // Setting DateValue sends only the hour and minute to the mediator, so other parts of
            // the timestamp are not applied from here.
            yield return TimestampComponent.WithParts(TimestampUnit.Clock, value.Hour, value.Minute);
        }

        private void OnChooseTime()
        {
            _chooseTimeInteraction.Raise();
        }
    }
}
