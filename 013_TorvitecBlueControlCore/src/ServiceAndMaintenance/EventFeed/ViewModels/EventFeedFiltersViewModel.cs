/*
 * Creates one toggle per event type the control supports and seeds each toggle from persisted
 * state. It keeps an OR filter holding the filters of the active toggles. The public Filter
 * combines, with AND, that type filter sorted newest first and an empty-section filter. Toggling a
 * view model updates the OR filter and the active count, persists the new state and raises
 * FilterChanged. Dispose unhooks the handlers.
 */
using System;
using System.Collections.Generic;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Filters;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Storage;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels
{
	public class EventFeedFiltersViewModel : BaseItemViewModel
	{
		private readonly IEventFilterPersistenceService _filterPersistenceService;
		private readonly ControlSpecifics _specifics;
		private readonly List<ToggleFilterViewModel> _filterViewModels = new List<ToggleFilterViewModel>();
		private readonly AggregatingFilter<EventBaseViewModel> _typeFilter;

		public EventFeedFiltersViewModel(
			IEventFilterPersistenceService filterPersistenceService,
			ControlSpecifics specifics)
		{
			Guard.NotNull(filterPersistenceService, nameof(filterPersistenceService));
			Guard.NotNull(specifics, nameof(specifics));
			_filterPersistenceService = filterPersistenceService;
			_specifics = specifics;
			_typeFilter = new AggregatingFilter<EventBaseViewModel>(AggregationType.Or);
			// CreateViewModels must run first because InitializeTypeFilter walks the list it
			// fills. Both must finish before Filter wraps _typeFilter.
			CreateViewModels();
			InitializeTypeFilter();
			Filter = new AggregatingFilter<EventBaseViewModel>(
				AggregationType.And,
				new SortingFilter<EventBaseViewModel>(
					_typeFilter,
					EventBaseViewModel.ByTimestampDescendingComparer),
				new EmptySectionFilter());
		}

		public IFilter<EventBaseViewModel> Filter { get; }

		public event EventHandler<IFilter<EventBaseViewModel>> FilterChanged;

		public int ActiveFilterCount { get; private set; }

		public IReadOnlyList<ToggleFilterViewModel> FilterViewModels => _filterViewModels;

		private void CreateViewModels()
		{
			foreach (EventType eventType in _specifics.GetEventFeedTypes())
			{
				var viewModel = new ToggleFilterViewModel(this, eventType);
				// State is restored before the handler is attached, so restoring neither persists
				// nor raises FilterChanged.
				viewModel.Active = _filterPersistenceService.StateForFilter(eventType);
				_filterViewModels.Add(viewModel);
			}
		}

		private void InitializeTypeFilter()
		{
			foreach (ToggleFilterViewModel viewModel in _filterViewModels)
			{
				if (viewModel.Active)
				{
					_typeFilter.Add(viewModel.Filter);
					// After this loop the count equals the number of active toggles, for example 2
					// of 5.
					++ActiveFilterCount;
				}

				// Every toggle is subscribed, inactive ones too, so any of them can be switched on
				// later.
				viewModel.ActiveChanged += FilterOnActiveChanged;
			}
		}

		private void FilterOnActiveChanged(object sender, ToggleFilterViewModel e)
		{
			if (e.Active)
			{
				_typeFilter.Add(e.Filter);
				++ActiveFilterCount;
			}
			else
			{
				_typeFilter.Remove(e.Filter);
				--ActiveFilterCount;
			}

			_filterPersistenceService.PersistStateForFilter(e.EventType, e.Active);
			// Listeners receive the inner type filter, not the combined Filter.
			FilterChanged?.Invoke(this, _typeFilter);
		}

		protected override void Dispose(bool disposing)
		{
			foreach (ToggleFilterViewModel viewModel in _filterViewModels)
			{
				viewModel.ActiveChanged -= FilterOnActiveChanged;
			}

			base.Dispose(disposing);
		}
	}
}
