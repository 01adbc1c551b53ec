/*
 * Turns an event-feed event type into its display name when converted to a string. Each type maps
 * to a fixed localization key, which is looked up through the supplied language binder. Both
 * arguments are checked in the constructor, and the text is fetched again on every ToString call.
 */
using Torvitec.Core;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed;
using MvvmCross.Localization;

namespace Torvitec.BlueControl.Core.Localization
{
	public class LocalizedEventType
	{
		private readonly EventType _eventType;
		private readonly IMvxLanguageBinder _languageBinder;

		public LocalizedEventType(EventType eventType, IMvxLanguageBinder languageBinder)
		{
			Guard.ValueExists(eventType);
			Guard.NotNull(languageBinder, nameof(languageBinder));

			_eventType = eventType;
			_languageBinder = languageBinder;
		}

		public override string ToString()
		{
			switch (_eventType)
			{
				case EventType.Message:
					return _languageBinder.GetText("eventfeed_eventtype_message");
				case EventType.Error:
					return _languageBinder.GetText("eventfeed_eventtype_error");
				case EventType.Maintenance:
					return _languageBinder.GetText("eventfeed_eventtype_maintenance");
				case EventType.DailyRide:
					return _languageBinder.GetText("eventfeed_eventtype_dailyride");
				case EventType.MenuHistory:
					return _languageBinder.GetText("eventfeed_eventtype_menuhistory");
				// Types without a key show as an empty string instead of throwing.
				default:
					return string.Empty;
			}
		}
	}
}
