/*
 * One toggle in the feed's filter header for a single event type. It holds an EventTypeFilter for
 * that type and a localized title, starts active, and raises ActiveChanged whenever Active
 * actually changes, either through the setter or through ToggleCommand.
 */
using System;
using System.Windows.Input;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Filters;
using Torvitec.Core;
using MvvmCross.Commands;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels {

    public class ToggleFilterViewModel : BaseItemViewModel, ITitled {
        private readonly EventFeedFiltersViewModel _parent;
        /// <summary>
        /// Starts true; no stored filter state is read in this class.
        /// </summary>
        private bool _active = true;

        /// <summary>
        /// Both the sender and the argument are this toggle.
        /// </summary>
        public event EventHandler<ToggleFilterViewModel> ActiveChanged;

        public ToggleFilterViewModel(EventFeedFiltersViewModel parent, EventType eventType) {
            Guard.NotNull(parent, nameof(parent));

            EventType = eventType;
            Title = new LocalizedEventType(eventType, Strings.LanguageBinder).ToString();
            Filter = new EventTypeFilter(eventType);

            _parent = parent;
        }

        public bool Active {
            get => _active;
            set {
                // SetProperty returns true only when the value differs, so assigning the current
                // value raises no ActiveChanged.
                if (SetProperty(ref _active, value)) {
                    ActiveChanged?.Invoke(this, this);
                }
            }
        }

        public EventType EventType { get; }

        public string Title { get; }

        public IFilter<EventBaseViewModel> Filter { get; }

        private ICommand _toggleCommand;

        public ICommand ToggleCommand {
            get {
                // Created on first access and reused afterwards.
                return _toggleCommand ?? (_toggleCommand = new MvxCommand(Toggle));
            }
        }

        private void Toggle() {
            Active = !Active;
        }
    }
}
