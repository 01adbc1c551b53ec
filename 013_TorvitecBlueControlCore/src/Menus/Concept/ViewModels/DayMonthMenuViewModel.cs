/*
 * View model for a day-and-month menu that applies one day-and-month component to the mediator.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    using Authorization;
    using Menus.Timing;
    using MvvmCross.Localization;
    using System;
    using System.Collections.Generic;

    public class DayMonthMenuViewModel : DateTimeBaseMenuViewModel<DayMonthMenu>
    {
        protected override string PresentableDateTimeFormat => "dd.MM.";

        public DayMonthMenuViewModel(IMvxLanguageBinder languageBinder, IAuthorizationService authorizationService) :
            base(languageBinder, authorizationService)
        {
        }

        public virtual short PersistableValue
        {
            // Encodes day times 100 plus month: 24 December gives 2412.
            get { return (short)(DateValue.Day * 100 + DateValue.Month); }
        }

        protected override IEnumerable<TimestampComponent> TimestampComponentsToApply(DateTimeOffset value)
        {
            yield return TimestampComponent.WithParts(TimestampUnit.DayAndMonth, value.Day, value.Month);
        }
    }
}
