/*
 * Base for dated feed entries. It formats the timestamp once at construction, using the localized
 * date-time format or the unknown label when SectioningCriteria is MinValue. It exposes a Position
 * that is assigned from outside for group display, and subclasses must supply the EventType that
 * type filters match on.
 */
using System;
using System.Globalization;
using Torvitec.BlueControl.Core.Calendar;
using Torvitec.BlueControl.Core.Localization;
using Position = Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Position;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels {

    public abstract class EventViewModel : EventBaseViewModel {
        private Position _position;

        protected EventViewModel(DateTimeOffset timestamp) : base(timestamp) {
            if (SectioningCriteria == YearMonth.MinValue) {
                FormattedDate = Strings.EventfeedSectionUnknown;
            } else {
                FormattedDate = Timestamp.ToString(Strings.CommonTimestampFormatDatetime, CultureInfo.CurrentCulture);
            }
        }

        public string FormattedDate { get; }

        public Position Position {
            get => _position;
            // SetProperty notifies bindings, so views redraw when positions are adjusted after the
            // item was created.
            set => SetProperty(ref _position, value);
        }

        /// <summary>
        /// Only used by ToString, to draw the group position in debug output.
        /// </summary>
        private string PositionIcon {
            get {
                switch (Position) {
                    case Position.Start:
                        return "┎";
                    case Position.Middle:
                        return "┠";
                    case Position.End:
                        return "┖";
                    default:
                        return "╶";
                }
            }
        }

        public abstract EventType EventType { get; }

        public override string ToString() {
            return $"{PositionIcon} {Timestamp} {EventType}";
        }
    }
}
