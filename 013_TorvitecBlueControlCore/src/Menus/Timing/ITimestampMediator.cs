/*
 * Holds one timestamp that can be read as components, as time, as date or as a whole. Every setter
 * takes a ValueOrigin, and the Changed event signals updates.
 */
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;

using System;
using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Menus.Timing
{
	public interface ITimestampMediator
    {
        event EventHandler Changed;

        /// <summary>
        /// Components are looked up by TimestampUnit: Clock, Year or DayAndMonth.
        /// </summary>
        TimestampComponent GetComponentValue(TimestampUnit unit);

		void SetComponentValue(TimestampComponent timestamp, ValueOrigin origin);

		void SetComponentValues(IEnumerable<TimestampComponent> timestamps, ValueOrigin origin);

        TimeOnly Time { get; }

        void SetTime(TimeOnly value, ValueOrigin origin);

        DateOnly Date { get; }

        void SetDate(DateOnly value, ValueOrigin origin);

        /// <summary>
        /// Gets the combined result.
        /// </summary>
        DateTimeOffset Timestamp { get; }

        /// <summary>
        /// Takes a DateTimeOffset, so an offset travels with the value, as it does in Timestamp.
        /// </summary>
        void SetTimestamp(DateTimeOffset value, ValueOrigin origin);

        void ReloadFromLifecycle(DateTimeMenu menu);
    }
}
