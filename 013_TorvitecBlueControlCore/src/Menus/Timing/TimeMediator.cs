using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Calendar;
using Torvitec.App.Core.Extensions.System;
using Torvitec.BlueControl.Core.Calendar;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Extensions.System;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.Core;
using JetBrains.Annotations;

namespace Torvitec.BlueControl.Core.Menus.Timing
{
    /// <summary>
    ///     Observes a <see cref="DateTimeMenu" /> and synchronizes changes with a data context.
    /// </summary>
    /// <seealso cref="TimestampUnit" />
    public class TimeMediator : ITimestampMediator
    {
        /// <summary>
        ///     Describes the timestamp that is managed and tracked by this instance.
        /// </summary>
        private DateTimeOffset _backingTimestamp = ZeroTimestamp;

        /// <summary>
        ///     Value holder for all menus that can be represented, including all date and time menus.
        /// </summary>
        private readonly DateTimeMenu[] _menus;

        public static readonly DateTimeOffset ZeroTimestamp = CreateZeroTimestamp();

        /// <summary>
        ///     Creates a <see cref="DateTimeOffset" /> instance at which time the control device is set to zero.
        /// </summary>
        private static DateTimeOffset CreateZeroTimestamp()
        {
            DateTimeOffset NewZeroTimestamp(TimeSpan offset)
            {
                // The zero point is midnight on 1 January 2000 at the given offset.
                return new DateTimeOffset(2000, 01, 01, 00, 00, 00, offset);
            }

            var initialOffsetTimestamp = NewZeroTimestamp(TimeSpan.Zero);
            // The local UTC offset in effect on that date, including daylight saving, is used so
            // the zero point reads as midnight locally.
            var offsetWithDaylightSavings = TimeZoneInfo.Local.GetUtcOffset(initialOffsetTimestamp);

            return NewZeroTimestamp(offsetWithDaylightSavings);
        }

        /// <summary>
        /// The data-source context for all get/set operations.
        /// </summary>
        protected IMenuWorkingContext Context { get; }

        /// <summary>
        ///     Initializes the instance.
        /// </summary>
        /// <param name="context">The data-source context.</param>
        /// <param name="menus">All menus that are managed by this instance.</param>
        public TimeMediator([NotNull] IMenuWorkingContext context, [NotNull] IEnumerable<DateTimeMenu> menus)
        {
            Guard.NotNull(context, nameof(context));
            Guard.ItemsNotNull(menus, nameof(menus));

            Context = context;
            // The menus are copied, so later changes to the passed sequence have no effect.
            _menus = menus.ToArray();
        }

        /// <summary>
        ///     Calculates a unit of change value from a given <paramref name="menu" />.
        /// </summary>
        /// <param name="menu">The menu.</param>
        /// <returns>The corresponding <see cref="TimestampUnit"/> for the specified menu.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="menu"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">No corresponding <see cref="TimestampUnit"/> is defined.</exception>
        public static TimestampUnit UnitForMenu(DateTimeMenu menu)
        {
            Guard.NotNull(menu, nameof(menu));

            return menu switch
            {
                YearMenu _ => TimestampUnit.Year,
                DayMonthMenu _ => TimestampUnit.DayAndMonth,
                ClockMenu _ => TimestampUnit.Clock,
                _ => throw new ArgumentOutOfRangeException(nameof(menu), "Unable to determine TimestampUnit for menu of type " + menu.GetType().FullName)
            };
        }

        /// <inheritdoc />
        public event EventHandler Changed;

        /// <inheritdoc />
        public TimestampComponent GetComponentValue(TimestampUnit unit)
        {
            short encodedValue;
            switch (unit)
            {
                case TimestampUnit.Year:
                    encodedValue = (short)Timestamp.Year;
                    break;
                case TimestampUnit.DayAndMonth:
                    // Day and month are packed as day * 100 + month, so 24 December becomes 2412.
                    encodedValue = TimestampComponent.EncodeForTransmission(Timestamp.Day, Timestamp.Month);
                    break;
                case TimestampUnit.Clock:
                    // Hour and minute are packed the same way, so 14:05 becomes 1405.
                    encodedValue = TimestampComponent.EncodeForTransmission(Timestamp.Hour, Timestamp.Minute);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(unit), unit, "Unknown timestamp component");
            }

            return new TimestampComponent(unit, encodedValue);
        }

        /// <inheritdoc />
        public void SetComponentValue(TimestampComponent timestamp, ValueOrigin origin)
        {
            SetComponentValue(timestamp, origin, true);
        }

        /// <inheritdoc />
        public void SetComponentValues(IEnumerable<TimestampComponent> timestamps, ValueOrigin origin)
        {
            Guard.NotNull(timestamps, nameof(timestamps));

            // Components are applied without persisting, so the menus are written once after all
            // parts are combined.
            // The year is applied first, so the day and month are checked against the new year.
            foreach (var timestamp in timestamps.OrderBy(t => t.Unit != TimestampUnit.Year))
                SetComponentValue(timestamp, origin, false);

            SetMenuValues(origin);
        }

        /// <inheritdoc />
        public TimeOnly Time => Timestamp.GetTime();

        /// <inheritdoc />
        public DateOnly Date => Timestamp.GetDate();

        /// <inheritdoc />
        public DateTimeOffset Timestamp => BackingTimestamp;

        /// <inheritdoc />
        public void SetTime(TimeOnly value, ValueOrigin origin)
        {
            SetTime(value, origin, true);
        }

        /// <inheritdoc />
        public void SetDate(DateOnly value, ValueOrigin origin)
        {
            SetDate(value, origin, true);
        }

        /// <inheritdoc />
        public void SetTimestamp(DateTimeOffset value, ValueOrigin origin)
        {
            SetTimestamp(value, origin, true);
        }

        /// <inheritdoc />
        public void ReloadFromLifecycle(DateTimeMenu menu)
        {
            // Skip if the menu is not managed by this instance.
            if (!_menus.Contains(menu))
                return;

            // Skip if the timestamp is already updated.
            var unit = UnitForMenu(menu);
            var oldComponent = GetComponentValue(unit);
            var serverValue = Context.Lifecycle.ValueForMenu(menu.Index);
            // Equal values mean the menu already matches, so no event is raised and nothing is
            // written back.
            if (oldComponent == serverValue)
                return;

            // Force "Silent Update" on the value
            var newComponent = new TimestampComponent(unit, serverValue);
            // The value came from the lifecycle, so it is not persisted back or journaled again.
            SetComponentValue(newComponent, default(ValueOrigin), false);
        }

        /// <summary>
        ///     Describes the timestamp that is managed and tracked by this instance.
        /// </summary>
        protected virtual DateTimeOffset BackingTimestamp
        {
            get => _backingTimestamp;
            set
            {
                _backingTimestamp = value;
                RaiseChanged();
            }
        }

        /// <summary>
        ///     Sets each menu value according to its unit and the current timestamp of this instance.
        /// </summary>
        protected virtual void SetMenuValues(ValueOrigin origin)
        {
            SetMenuValues(_ => origin);
        }

        protected virtual void SetMenuValues(Func<MenuIndex, ValueOrigin> originLookup)
        {
            foreach (var menu in _menus)
            {
                var unit = UnitForMenu(menu);
                // Every managed menu is written on each call, not only the ones whose component
                // changed.
                Context.SetMenuValue(menu.Index, (short)GetComponentValue(unit), originLookup(menu.Index));
            }

            RaiseChanged();
        }

        /// <summary>
        ///     Calls <see cref="Changed" /> if valid.
        /// </summary>
        protected void RaiseChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Applies a given timestamp to the <see cref="BackingTimestamp" />.
        /// </summary>
        /// <param name="value">The timestamp.</param>
        /// <param name="origin">The origin of the change.</param>
        /// <param name="persist">
        ///     If true, persist the specified timestamp's sub components in the associated menus on the
        ///     <see cref="Context" />.
        /// </param>
        private void SetTimestamp(DateTimeOffset value, ValueOrigin origin, bool persist)
        {
            // Seconds are dropped so values in the same minute count as equal and cause no update.
            value = value.StripSeconds();
            if (value.Equals(Timestamp))
                return;

            BackingTimestamp = value;
            if (persist)
                SetMenuValues(origin);
        }

        /// <summary>
        ///     Applies a given time to the <see cref="BackingTimestamp" />.
        /// </summary>
        /// <param name="value">The timestamp.</param>
        /// <param name="origin">The origin of the change.</param>
        /// <param name="persist">
        ///     If true, persist the specified timestamp's sub components in the associated menus on the
        ///     <see cref="Context" />.
        /// </param>
        private void SetTime(TimeOnly value, ValueOrigin origin, bool persist)
        {
            var time = Time;
            value = new TimeOnly(value.Hour, value.Minute);
            // The comparison is at minute precision, since seconds were dropped here.
            if (value.Equals(time))
                return;

            SetTimestamp(Date.At(value), origin, persist);
        }

        /// <summary>
        ///     Applies a given date to the <see cref="BackingTimestamp" />.
        /// </summary>
        /// <param name="value">The timestamp.</param>
        /// <param name="origin">The origin of the change.</param>
        /// <param name="persist">
        ///     If true, persist the specified timestamp's sub components in the associated menus on the
        ///     <see cref="Context" />.
        /// </param>
        private void SetDate(DateOnly value, ValueOrigin origin, bool persist)
        {
            var date = Date;
            if (value.Equals(date))
                return;

            // The current time of day is kept when the date changes.
            SetTimestamp(Time.On(value), origin, persist);
        }

        /// <summary>
        ///     Applies a given component value to the <see cref="BackingTimestamp" />.
        /// </summary>
        /// <param name="timestamp">The component timestamp.</param>
        /// <param name="origin">The origin of the change.</param>
        /// <param name="persist">
        ///     If true, persist the specified <paramref name="timestamp"/>'s sub components in the associated menus on the
        ///     <see cref="Context" />.
        /// </param>
        private void SetComponentValue(TimestampComponent timestamp, ValueOrigin origin, bool persist)
        {
            // An identical component is ignored, so repeated input raises no event.
            if (GetComponentValue(timestamp.Unit) == timestamp)
                return;

            var date = Date;
            switch (timestamp.Unit)
            {
                case TimestampUnit.Year:
                    // Month and day are kept; on 29 February the day becomes the last day of the
                    // month when the new year is not a leap year.
                    SetDate(new DateOnly(timestamp, date.Month, Math.Min(date.Day, DateTime.DaysInMonth(timestamp, date.Month))), origin, persist);
                    break;
                case TimestampUnit.DayAndMonth:
                    // The decoded pair is (day, month), matching the order used when encoding.
                    var (day, month) = timestamp.DecodeFromTransmission();
                    SetDate(new DateOnly(date.Year, month, day), origin, persist);
                    break;
                case TimestampUnit.Clock:
                    var (hour, min) = timestamp.DecodeFromTransmission();
                    SetTime(new TimeOnly(hour, min), origin, persist);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(timestamp), timestamp.Unit,
                        "Unknown timestamp component");
            }
        }
    }
}
