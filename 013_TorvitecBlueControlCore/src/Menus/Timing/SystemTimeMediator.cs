using System;
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Calendar;
using Torvitec.App.Core.Extensions.System;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Extensions.System;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Journaling;
using Torvitec.BlueControl.Core.Timers;
using Torvitec.Core;
using JetBrains.Annotations;
using MvvmCross.WeakSubscription;

namespace Torvitec.BlueControl.Core.Menus.Timing
{
    /// <summary>
    ///     Observes a <see cref="DateTimeMenu" /> and synchronizes changes with a data context.
    /// </summary>
    /// <seealso cref="TimestampUnit" />
    public class SystemTimeMediator : TimeMediator, IDisposable
    {
        private IDisposable _timerSubscription;

        /// <summary>
        ///     Describes the difference to the UTC time on the control device.
        /// </summary>
        private TimeSpan _deviceTimeOffset;

        /// <summary>
        ///     Initializes the instance and subscribes to a <paramref name="timerService"/> to keep the device clock in sync.
        /// </summary>
        /// <param name="context">The data-source context.</param>
        /// <param name="timerService">The device <see cref="ITimerService"/>.</param>
        /// <param name="menus">All menus that are managed by this instance.</param>
        public SystemTimeMediator([NotNull] IMenuWorkingContext context,
            [NotNull] ITimerService timerService,
            [NotNull] IEnumerable<DateTimeMenu> menus)
            : base(context, menus)
        {
            Guard.NotNull(timerService, nameof(timerService));
            // Every menu must be a system-time menu, because this class ties them to the live
            // clock.
            Guard.That<ArgumentException>(menus.All(menu => menu.IsSystemTime), "Not all menus are system time menus",
                nameof(menus));
            // A weak subscription keeps the timer service from holding this mediator alive;
            // Dispose ends it earlier.
            _timerSubscription = timerService.WeakSubscribe(nameof(ITimerService.MinuteChanged), OnMinuteHasChanged);
        }

        /// <summary>
        ///     Accesses the menu value journal that is part of he context's menu lifecycle.
        /// </summary>
        private MenuValueJournal ContextMenuValueJournal => Context.Lifecycle.Changes;

        /// <summary>
        /// Called when a minute has passed. Triggers an update.
        /// </summary>
        private void OnMinuteHasChanged(object sender, EventArgs e)
        {
            // Each minute tick rewrites every managed menu, keeping a user's pending origin so the
            // edit still counts as pending.
            SetMenuValues(ChangeOriginForIndex);
            RaiseChanged();
        }

        /// <summary>
        /// Performs a differentiated operation on a setting a menu index's origin.
        /// </summary>
        /// <param name="index">The menu index.</param>
        private ValueOrigin ChangeOriginForIndex(MenuIndex index)
        {
            var currentOrigin = ContextMenuValueJournal.OriginOfMenuValue(index);
            // Any origin other than UserInitiated becomes Automatic, so clock ticks alone never
            // create a pending change.
            if (currentOrigin != ValueOrigin.UserInitiated)
                return ValueOrigin.Automatic;
            return ValueOrigin.UserInitiated;
        }

        /// <summary>
        ///     Describes the timestamp that is managed and tracked by this instance.
        /// </summary>
        protected override DateTimeOffset BackingTimestamp
        {
            // The device time is the reference clock plus the stored offset, in local time and
            // with seconds dropped.
            get => (DateTimeReference.Now + _deviceTimeOffset).WithLocalTimeZoneOffset().StripSeconds();
            set
            {
                // Only the offset is stored; seconds are dropped on both sides so a set time of
                // 10:30 read at 10:29:45 gives an offset of exactly one minute.
                _deviceTimeOffset = value.StripSeconds() - DateTimeReference.Now.StripSeconds();
                RaiseChanged();
            }
        }

        /// <summary>
        ///     Disposes of all underlying subscriptions to services.
        /// </summary>
        public void Dispose()
        {
            _timerSubscription?.Dispose();
            _timerSubscription = null;
        }
    }
}
