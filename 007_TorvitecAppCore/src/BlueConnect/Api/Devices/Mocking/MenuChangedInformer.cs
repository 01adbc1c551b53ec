/*
 * Records menu changes and sequence events for mock devices and forwards each one to the
 * subscriptions whose filters match. A filter left null matches anything, so a subscription with
 * neither index nor value set hears every change. Each notification takes a snapshot of the
 * matching subscriptions before calling them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{

    public class MenuChangedInformer
    {
        #region Fields (2)

        private readonly List<MenuChangedSubscription> _menuChangedSubscriptions = new List<MenuChangedSubscription>();
        private readonly List<SequenceEventSubscription> _sequenceEventSubscriptions = new List<SequenceEventSubscription>();

        #endregion Fields

        #region Properties (2)

        /// <summary>
        /// Every reported change is appended here in arrival order, whether or not any subscription
        /// matched.
        /// </summary>
        public List<(byte index, short value)> MenuChanges { get; } = new List<(byte, short)>();
        public List<(byte number, short value)> SequenceEvents { get; } = new List<(byte, short)>();

        #endregion Properties

        #region Methods (6)

        // Public Methods (3) 

        public void Subscribe(MenuChangedSubscription subscription)
        {
            _menuChangedSubscriptions.Add(subscription);
        }

        public void Subscribe(SequenceEventSubscription subscription)
        {
            _sequenceEventSubscriptions.Add(subscription);
        }

        public void NotifyMenusChanged(
                  SortedDictionary<byte, SortedSet<short>> previousValues,
                  SortedDictionary<byte, SortedSet<short>> changedMenus)
        {
            foreach (var changedMenu in changedMenus)
            {
                var index = changedMenu.Key;

                // Sets are sorted, so First() yields the smallest value; each changed set must be
                // non-empty, since First() throws on an empty one. Example: previous {5: {2, 7}}
                // and changed {5: {9}} record (5, 9) and notify with old value 2; an index missing
                // from previousValues gives old value 0.
                var oldValue = previousValues.TryGetValue(index, out var oldValueList) ? oldValueList.First() : (short)0;
                var value = changedMenu.Value.First();

                MenuChanges.Add((index, value));

                NotifyMenuChanged(index, value, oldValue);
            }
        }

        public void NotifySequenceEventStarted(byte number, short value)
        {
            var subscriptions = _sequenceEventSubscriptions
                .Where(s => (!s.Number.HasValue || s.Number.Value == number) && (!s.Value.HasValue || s.Value.Value == value))
                .ToList();

            // The event is recorded before any subscriber runs.
            SequenceEvents.Add((number, value));
            foreach (var s in subscriptions)
            {
                s.NotifySequenceEventStarted(number, value);
            }
        }

        // Private Methods (1) 

        private void NotifyMenuChanged(byte index, short value, short oldValue)
        {
            // ToList fixes the set of callbacks before any of them runs.
            var subscriptions = _menuChangedSubscriptions
                .Where(s => (!s.Index.HasValue || s.Index.Value == index) && (!s.Value.HasValue || s.Value.Value == value))
                .ToList();

            foreach (var s in subscriptions)
            {
                s.NotifyMenuChanged(index, value, oldValue);
            }
        }

        #endregion Methods
    }
}
