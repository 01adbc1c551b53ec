/*
 * Serves as the base for event feed entries. It stores the event time and derives from it the
 * year-month section the entry is grouped under. It also exposes one shared comparer that orders
 * entries by timestamp, newest first, for sorting the feed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Calendar;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels
{
	public abstract class EventBaseViewModel : BaseItemViewModel
	{
		protected EventBaseViewModel(DateTimeOffset timestamp)
		{
			Timestamp = timestamp;
			// Every event in the same calendar month gets the same section key, which is what
			// groups the feed into month sections.
			SectioningCriteria = YearMonth.FromDate(timestamp);
		}

		internal DateTimeOffset Timestamp { get; }

		public YearMonth SectioningCriteria { get; }

		public static IComparer<EventBaseViewModel> ByTimestampDescendingComparer { get; }
			= new EventBaseViewModelByTimestampComparer(ListSortDirection.Descending);

		private class EventBaseViewModelByTimestampComparer : IComparer<EventBaseViewModel>
		{
			private readonly ListSortDirection _direction;

			public EventBaseViewModelByTimestampComparer(ListSortDirection direction)
			{
				_direction = direction;
			}

			/// <summary>
			/// Nulls are treated as greater than any entry. Ascending puts them last, descending
			/// puts them first. Descending swaps the operands, so a later timestamp sorts before an
			/// earlier one.
			/// </summary>
			public int Compare(EventBaseViewModel x, EventBaseViewModel y)
			{
				var ascending = _direction == ListSortDirection.Ascending;

				if (ReferenceEquals(x, null))
				{
					if (ReferenceEquals(y, null))
					{
						return 0;
					}

					return ascending ? 1 : -1;
				}

				if (ReferenceEquals(y, null))
				{
					return ascending ? -1 : 1;
				}

				if (ascending)
				{
					return x.Timestamp.CompareTo(y.Timestamp);
				}

				return y.Timestamp.CompareTo(x.Timestamp);
			}
		}
	}
}
