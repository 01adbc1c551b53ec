/*
 * Turns collected event view models into a feed sorted newest first, with a month section header
 * in front of each group. GetResult sorts a new list copied from the base result and then inserts
 * an EventSectionViewModel wherever the YearMonth sectioning criteria changes. AdjustPositions
 * runs separately on such a list and marks each EventViewModel as Start, Middle, End or Solo
 * depending on whether its neighbours are section titles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Calendar;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Loading
{
    public class EventLoadPayload : ContentPayload<EventType, EventBaseViewModel>
    {

        public override IReadOnlyList<EventBaseViewModel> GetResult()
        {
            var result = Sort(base.GetResult().ToList());
            result = AddSections(result);

            return result;
        }

        public void AdjustPositions(IReadOnlyList<EventBaseViewModel> results)
        {
            // Starts at 1 because index 0 is expected to hold a section header, so an
            // EventViewModel there is never positioned; the last item counts as followed by a
            // section title. Example: [Section, A, B, Section, C] gives A Start, B End, C Solo.
            for (int i = 1, lastIndex = results.Count; i < lastIndex; i++)
            {
                if (!(results[i] is EventViewModel item))
                {
                    continue;
                }

                var lastIsSectionTitle = results[i - 1] is EventSectionViewModel;
                var nextIsSectionTitle = i + 1 == lastIndex || results[i + 1] is EventSectionViewModel;

                item.Position = PositionForPlacement(lastIsSectionTitle, nextIsSectionTitle);
            }
        }

        private List<EventBaseViewModel> Sort(List<EventBaseViewModel> result)
        {
            // Sorts in place, and must run before AddSections, which only inserts headers where
            // the criteria differs between neighbouring items.
            result.Sort(EventBaseViewModel.ByTimestampDescendingComparer);
            return result;
        }

        private List<EventBaseViewModel> AddSections(List<EventBaseViewModel> results)
        {
            var existingSections = new HashSet<YearMonth>();

            void AddSection(EventBaseViewModel section)
            {
                existingSections.Add(section.SectioningCriteria);
            }

            bool HasSection(EventBaseViewModel item)
            {
                return existingSections.Contains(item.SectioningCriteria);
            }

            EventBaseViewModel lastEvent = null;

            for (int i = 0; i < results.Count; i++)
            {
                var eventItem = results[i];

                if (HasSection(eventItem))
                {
                    // Section can be a section separator (which is an viewmodel itself in this structure)
                    // or included in event items
                    continue;
                }

                #region AddSection part
                // A section already in the list is only recorded; a new header is created for the
                // first item whose criteria differs from the previous item.
                if (eventItem is EventSectionViewModel section)
                {
                    AddSection(section);
                }
                else if (lastEvent == null || !SameSection(lastEvent, eventItem))
                {
                    section = new EventSectionViewModel(eventItem.SectioningCriteria);
                    AddSection(section);

                    // Inserting at i moves the current item to i+1, and the increment keeps the
                    // loop on it. Example: [A Mar, B Mar, C Feb] becomes [S Mar, A, B, S Feb, C].
                    results.Insert(i, section);
                    i++;
                }
                #endregion
                lastEvent = eventItem;
            }

            return results;
        }

        private bool SameSection(EventBaseViewModel a, EventBaseViewModel b)
        {
            return a.SectioningCriteria == b.SectioningCriteria;
        }

        /// <summary>
        /// A title on both sides gives Solo, before only gives Start, after only gives End, and
        /// neither gives Middle.
        /// </summary>
        private Position PositionForPlacement(bool lastIsSectionTitle, bool nextIsSectionTitle)
        {
            if (lastIsSectionTitle && nextIsSectionTitle)
            {
                return Position.Solo;
            }

            if (lastIsSectionTitle)
            {
                return Position.Start;
            }

            if (nextIsSectionTitle)
            {
                return Position.End;
            }

            return Position.Middle;
        }
    }
}
