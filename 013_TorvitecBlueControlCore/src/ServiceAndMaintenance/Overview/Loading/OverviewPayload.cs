/*
 * Collects loaded content for the service overview screen under two kinds of key, event types and
 * overview sections, each in its own ContentPayload. Loaders fill it through the two
 * IContentPayload interfaces. The public GetResult then flattens everything into the screen list.
 * The list holds a title, the overview items, an optional reset-intervals entry, and a preview of
 * the first few errors and menu changes under headings.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using Torvitec.Core;
using MvvmCross.Commands;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Overview.Loading
{
	public class OverviewPayload
		: IContentPayload<EventType, EventBaseViewModel>
		, IContentPayload<OverviewType, BaseItemViewModel>
	{
		/// <summary>
		/// These caps bound the preview to at most 3 errors and 1 menu change.
		/// </summary>
		public const int DisplayErrorsCount = 3;
		public const int DisplayHistoryItemsCount = 1;

		private readonly bool _generateResetIntervals;
		private readonly string _primaryTitle;
		private readonly IMvxAsyncCommand _resetMaintenanceIntervalCommand;
		private readonly IContentPayload<EventType, EventBaseViewModel> _eventFeedPayload = new ContentPayload<EventType, EventBaseViewModel>();
		private readonly IContentPayload<OverviewType, BaseItemViewModel> _overviewPayload = new ContentPayload<OverviewType, BaseItemViewModel>();

		public OverviewPayload(
			bool generateResetIntervals,
			string primaryTitle,
			IMvxAsyncCommand resetMaintenanceIntervalCommand)
		{
			Guard.NotNull(primaryTitle, nameof(primaryTitle));
			Guard.NotNull(resetMaintenanceIntervalCommand, nameof(resetMaintenanceIntervalCommand));

			_generateResetIntervals = generateResetIntervals;
			_primaryTitle = primaryTitle;
			_resetMaintenanceIntervalCommand = resetMaintenanceIntervalCommand;
		}

		public bool HasForType(EventType loadedType)
			=> _eventFeedPayload.HasForType(loadedType);

		public bool AddType(EventType loadedType)
			=> _eventFeedPayload.AddType(loadedType);

		public void Append(EventType loadedType, EventBaseViewModel viewModel)
			=> _eventFeedPayload.Append(loadedType, viewModel);

		public void Append(EventType loadedType, IEnumerable<EventBaseViewModel> viewModels)
			=> _eventFeedPayload.Append(loadedType, viewModels);

		public IReadOnlyList<EventBaseViewModel> GetResult(EventType loadedType)
			=> _eventFeedPayload.GetResult(loadedType);

		/// <summary>
		/// Through the event-type interface, GetResult returns only the raw event items, not the
		/// screen list.
		/// </summary>
		IReadOnlyList<EventBaseViewModel> IContentPayload<EventType, EventBaseViewModel>.GetResult()
			=> _eventFeedPayload.GetResult();

		public bool HasForType(OverviewType loadedType)
			=> _overviewPayload.HasForType(loadedType);

		public bool AddType(OverviewType loadedType)
			=> _overviewPayload.AddType(loadedType);

		public void Append(OverviewType loadedType, BaseItemViewModel viewModel)
			=> _overviewPayload.Append(loadedType, viewModel);

		public void Append(OverviewType loadedType, IEnumerable<BaseItemViewModel> viewModels)
			=> _overviewPayload.Append(loadedType, viewModels);

		public IReadOnlyList<BaseItemViewModel> GetResult(OverviewType loadedType)
			=> _overviewPayload.GetResult(loadedType);

		/// <summary>
		/// Through the overview-type interface, GetResult returns only the raw overview items. The
		/// public GetResult below builds the full screen list instead.
		/// </summary>
		IReadOnlyList<BaseItemViewModel>
			IContentPayload<OverviewType, BaseItemViewModel>.GetResult()
			=> _overviewPayload.GetResult();

		/// <summary>
		/// ToList runs the iterator once, so the caller gets a snapshot, and each call creates new
		/// title view models.
		/// </summary>
		public IReadOnlyList<BaseItemViewModel> GetResult()
			=> GenerateResult().ToList();

		private IEnumerable<BaseItemViewModel> GenerateResult()
		{
			// The primary title always comes first, even when nothing was loaded.
			yield return new PrimaryTitleViewModel(_primaryTitle);

			foreach (var item in _overviewPayload.GetResult())
			{
				yield return item;
			}

			// The reset entry sits after the overview items and before the event preview.
			if (_generateResetIntervals)
			{
				yield return new ResetMaintenanceIntervalsViewModel(_resetMaintenanceIntervalCommand);
			}

			// Only the first items of each list are taken. For example, 5 errors and no changes
			// give 3 errors and no latest-change section.
			var errors = _eventFeedPayload.GetResult(EventType.Error).Take(DisplayErrorsCount).ToArray();
			var changes = _eventFeedPayload.GetResult(EventType.MenuHistory).Take(DisplayHistoryItemsCount).ToArray();
			int sectionsCount = errors.Length + changes.Length;

			// With no errors and no changes, the preview heading is left out entirely.
			if (sectionsCount <= 0)
			{
				yield break;
			}

			yield return new PrimaryTitleViewModel(Strings.ServiceAndMaintenanceHeaderEventpreview);

			// Each subsection heading appears only when it has at least one item under it.
			if (errors.Length != 0)
			{
				yield return new SecondaryTitleViewModel(Strings.ServiceAndMaintenanceHeaderErrors);

				foreach (var error in errors)
				{
					yield return error;
				}
			}

			if (changes.Length != 0)
			{
				yield return new SecondaryTitleViewModel(Strings.ServiceAndMaintenanceHeaderLatestchange);

				foreach (var change in changes)
				{
					yield return change;
				}
			}
		}
	}
}
