/*
 * Handles a date menu that only deals with the year. It shows values in the four-digit "yyyy"
 * format, exposes the year of DateValue as a short, and applies only a year component when writing
 * a timestamp.
 */
using System;
using System.Collections.Generic;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Menus.Timing;
using MvvmCross.Localization;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    public class YearMenuViewModel: DateTimeBaseMenuViewModel<YearMenu>
    {
        public YearMenuViewModel(IMvxLanguageBinder languageBinder, IAuthorizationService authorizationService)
            : base(languageBinder, authorizationService)
        {
        }

        protected override string PresentableDateTimeFormat => "yyyy";

        public virtual short PersistableValue => (short)DateValue.Year;

        protected override IEnumerable<TimestampComponent> TimestampComponentsToApply(DateTimeOffset value)
        {
            // Only the year is emitted, so the other timestamp components are left untouched.
            yield return new TimestampComponent(TimestampUnit.Year, (short)value.Year);
        }
    }
}
