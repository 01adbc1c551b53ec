/*
 * Removes section headers that no event follows. A section is kept only when the next item is not
 * another section, and a section in the last position is always dropped. The result depends on
 * input order, so headers must already sit before their events: [S1, S2, E, S3] yields [S2, E].
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Filters {
    public class EmptySectionFilter : IFilter<EventBaseViewModel> {
        public IEnumerable<EventBaseViewModel> Filter(IEnumerable<EventBaseViewModel> items) {
            Guard.NotNull(items, nameof(items));
            var viewModels = items.ToList();

            // On empty input n is -1, so the loop and the final check both skip and nothing is
            // yielded.
            var n = viewModels.Count - 1;
            for (var i = 0; i < n; i++) {
                if (!(viewModels[i] is EventSectionViewModel) || !(viewModels[i + 1] is EventSectionViewModel)) {
                    yield return viewModels[i];
                }
            }

            if (n >= 0 && !(viewModels[n] is EventSectionViewModel)) {
                yield return viewModels[n];
            }
        }

        public override string ToString() {
            return "Removes empty sections";
        }
    }
}
