/*
 * Month header in the event feed. Its timestamp is the last second of the month's last day in
 * local time, so in a newest-first ordering it sorts ahead of every event of that month. Equality,
 * hashing and ordering all go by the inherited SectioningCriteria, and YearMonth.MinValue gets the
 * localized unknown title instead of a month name.
 */
using System;
using System.Globalization;
using Torvitec.App.Core.Models;
using Torvitec.BlueControl.Core.Calendar;
using Torvitec.BlueControl.Core.Localization;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels {

    public class EventSectionViewModel : EventBaseViewModel, ITitled, IComparable<EventSectionViewModel>, IEquatable<EventSectionViewModel> {
        private const string TimestampTitleFormat = "MMMM yyyy";

        private static readonly TimeOnly FixedTime = new TimeOnly(23, 59, 59);

        private static DateTimeOffset TimestampForYearMonth(YearMonth sectionCriteria) {
            var daysInMonth = YearInfo.DaysInMonth(sectionCriteria.Year, (byte) (sectionCriteria.Month + 1));
            var date = sectionCriteria.At((byte) daysInMonth);

            // Example: for a 30-day month this is day 30 at 23:59:59 local time, later than any
            // event timestamp in that month.
            return date.ToDateTime(FixedTime, DateTimeKind.Local);
        }

        public EventSectionViewModel(YearMonth sectionCriteria) : base(TimestampForYearMonth(sectionCriteria)) {
            // MinValue is the criterion for events without a known date.
            if (sectionCriteria == YearMonth.MinValue) {
                Title = Strings.EventfeedSectionUnknown;
            } else {
                Title = Timestamp.ToString(TimestampTitleFormat, CultureInfo.CurrentCulture);
            }
        }

        public string Title { get; }

        public override bool Equals(object obj) {
            return obj is EventSectionViewModel other && Equals(other);
        }

        public bool Equals(EventSectionViewModel other) {
            return other != null && SectioningCriteria == other.SectioningCriteria;
        }

        public override int GetHashCode() {
            return SectioningCriteria.GetHashCode();
        }

        public int CompareTo(EventSectionViewModel other) {
            return SectioningCriteria.CompareTo(other.SectioningCriteria);
        }

        public override string ToString() {
            return "--- " + Title + " ---";
        }
    }
}
