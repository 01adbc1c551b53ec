/*
 * Lazily passes through every item that is not an EventViewModel, such as section headers, plus
 * events whose EventType equals the type given at construction. All other events are dropped, and
 * items are read only when the result is enumerated.
 */
using System.Collections.Generic;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Filters {
    public class EventTypeFilter : IFilter<EventBaseViewModel> {
        private readonly EventType _targetType;

        public EventTypeFilter(EventType targetType) {
            _targetType = targetType;
        }

        public IEnumerable<EventBaseViewModel> Filter(IEnumerable<EventBaseViewModel> items) {
            Guard.NotNull(items, nameof(items));

            foreach (var item in items) {
                // Non-event items always pass, so headers survive and a later empty-section filter
                // can remove the ones left bare.
                if (!(item is EventViewModel eventViewModel) || eventViewModel.EventType == _targetType) {
                    yield return item;
                }
            }
        }

        public override string ToString() {
            return $"{GetType().Name} for event type {_targetType}";
        }
    }
}
