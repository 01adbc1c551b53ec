/*
 * Maps an event type to a drawable resource id, choosing active or inactive artwork according to
 * flags fixed at construction. The three shared instances cover normal-active, small-active and
 * small-inactive; any other combination needs the public constructor.
 */
using System;
using System.Globalization;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed;
using MvvmCross.Converters;

namespace Torvitec.BlueControl.Android.Converters
{
    public class EventTypeToDrawableConverter : MvxValueConverter<EventType, int>
    {
        public static EventTypeToDrawableConverter NormalActive { get; }
            = new EventTypeToDrawableConverter(active: true, small: false);

        public static EventTypeToDrawableConverter SmallActive { get; }
            = new EventTypeToDrawableConverter(active: true, small: true);

        public static EventTypeToDrawableConverter SmallInactive { get; }
            = new EventTypeToDrawableConverter(active: false, small: true);

        private readonly bool _active;
        private readonly bool _small;

        public EventTypeToDrawableConverter(bool active, bool small = false)
        {
            _active = active;
            _small = small;
        }

        protected override int Convert(EventType value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                // Only errors use the small flag: a small converter picks the active or inactive
                // small icon, while a normal-size converter returns the single ic_error icon
                // whatever the active flag is.
                case EventType.Error:
                {
                    if (_small)
                        return _active ? Resource.Drawable.ic_error_sm_active : Resource.Drawable.ic_error_sm_inactive;

                    return Resource.Drawable.ic_error;
                }
                // The other types ignore size, so NormalActive and SmallActive give the same icon
                // for them; for example, DailyRide yields ic_flag_active from both.
                case EventType.DailyRide:
                    return _active ? Resource.Drawable.ic_flag_active : Resource.Drawable.ic_flag_inactive;
                case EventType.Message:
                    return _active ? Resource.Drawable.ic_letter_active : Resource.Drawable.ic_letter_inactive;
                case EventType.MenuHistory:
                    return _active ? Resource.Drawable.ic_phone : Resource.Drawable.ic_phone_inactive;
                case EventType.Maintenance:
                    return _active ? Resource.Drawable.ic_warranty_active : Resource.Drawable.ic_warranty_inactive;
                // An unmapped type throws during binding instead of returning an id.
                default:
                    throw new ArgumentException($"Can't convert unknown priority {value} to drawable id");
            }
        }
    }
}
