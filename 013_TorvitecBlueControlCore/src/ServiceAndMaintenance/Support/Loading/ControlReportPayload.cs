/*
 * One object acts as the content payload for four load jobs at once: events, overview rows, the
 * DOP number and maintenance menus. Each interface implementation forwards to its own private
 * ContentPayload, so results for one content kind never mix with another. The public properties
 * read those stores back in report form: events newest first, menus by menu number, the overview
 * as stored, and the DOP number from the first entry. Several interfaces declare a parameterless
 * GetResult, so only the event one is public; the other three are explicit implementations reached
 * through an interface cast.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Overview.Loading;
using Torvitec.App.Core.ViewModels;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Support.Loading
{
    public class ControlReportPayload
		: IContentPayload<EventType, EventBaseViewModel>,
		  IContentPayload<OverviewType, BaseItemViewModel>,
		  IContentPayload<DetailedControlInformationType, DopNumberViewModel>,
		  IContentPayload<MaintenanceSettingsType, ControlReportMenuViewModel>
    {
        /// <summary>
        /// This is null when the DOP store holds no entries: FirstOrDefault returns null and the ?.
        /// operator stops there.
        /// </summary>
        public string DopNumber => _dopPayload.GetResult().FirstOrDefault()?.DopNumber;

        /// <summary>
        /// GetResult is called when the property is read. The sort is deferred, so it runs again on
        /// each enumeration of the returned sequence.
        /// </summary>
        public IEnumerable<EventBaseViewModel> Events => _eventFeedPayload.GetResult()
            .OrderByDescending(vm => vm.Timestamp);
        
        /// <summary>
        /// Menus are sorted ascending by number. OrderBy is stable, so menus with equal numbers
        /// keep their stored order.
        /// </summary>
        public IEnumerable<ControlReportMenuViewModel> Menus => _menusPayload.GetResult()
            .OrderBy(vm => vm.MenuNumber);
        
        /// <summary>
        /// The overview is returned in the order it was stored, with no sorting.
        /// </summary>
        public IEnumerable<BaseItemViewModel> Overview => _overviewPayload.GetResult();

        /// <summary>
        /// One store per content kind is created eagerly. These fields are readonly and never
        /// replaced, so appended results last for the whole life of this object.
        /// </summary>
        private readonly IContentPayload<EventType, EventBaseViewModel> _eventFeedPayload = new ContentPayload<EventType, EventBaseViewModel>();
        private readonly IContentPayload<OverviewType, BaseItemViewModel> _overviewPayload  = new ContentPayload<OverviewType, BaseItemViewModel>();
        private readonly IContentPayload<DetailedControlInformationType, DopNumberViewModel> _dopPayload = new ContentPayload<DetailedControlInformationType, DopNumberViewModel>();
        private readonly IContentPayload<MaintenanceSettingsType, ControlReportMenuViewModel> _menusPayload = new ContentPayload<MaintenanceSettingsType, ControlReportMenuViewModel>();
        
        #region Implementation of IContentPayload<EventType,EventBaseViewModel>

        /// <inheritdoc />
        public bool HasForType(EventType loadedType)
        {
            return _eventFeedPayload.HasForType(loadedType);
        }

        /// <inheritdoc />
        public bool AddType(EventType loadedType)
        {
            // The result of the inner store is passed on unchanged, so callers see its answer on
            // whether the type was added.
            return _eventFeedPayload.AddType(loadedType);
        }

        /// <inheritdoc />
        public void Append(EventType loadedType, EventBaseViewModel viewModel)
        {
            _eventFeedPayload.Append(loadedType, viewModel);
        }

        /// <inheritdoc />
        public void Append(EventType loadedType, IEnumerable<EventBaseViewModel> viewModels)
        {
            _eventFeedPayload.Append(loadedType, viewModels);
        }

        /// <inheritdoc />
        public IReadOnlyList<EventBaseViewModel> GetResult(EventType loadedType)
        {
            return _eventFeedPayload.GetResult(loadedType);
        }

        /// <inheritdoc />
        public IReadOnlyList<EventBaseViewModel> GetResult()
        {
            // This is the public parameterless GetResult. It returns events in stored order,
            // unlike the Events property, which sorts them.
            return _eventFeedPayload.GetResult();
        }

        #endregion

        #region Implementation of IContentPayload<OverviewType,BaseItemViewModel>

        /// <inheritdoc />
        public bool HasForType(OverviewType loadedType)
        {
            return _overviewPayload.HasForType(loadedType);
        }

        /// <inheritdoc />
        public bool AddType(OverviewType loadedType)
        {
            return _overviewPayload.AddType(loadedType);
        }

        /// <inheritdoc />
        public void Append(OverviewType loadedType, BaseItemViewModel viewModel)
        {
            _overviewPayload.Append(loadedType, viewModel);
        }

        /// <inheritdoc />
        public void Append(OverviewType loadedType, IEnumerable<BaseItemViewModel> viewModels)
        {
            _overviewPayload.Append(loadedType, viewModels);
        }

        /// <inheritdoc />
        public IReadOnlyList<BaseItemViewModel> GetResult(OverviewType loadedType)
        {
            return _overviewPayload.GetResult(loadedType);
        }
        
        /// <summary>
        /// This is an explicit implementation, because a public one would clash with the event
        /// GetResult signature. Callers must cast to the overview interface to reach it.
        /// </summary>
        IReadOnlyList<BaseItemViewModel> IContentPayload<OverviewType, BaseItemViewModel>.GetResult()
        {
            return _overviewPayload.GetResult();
        }

        #endregion
        
        #region Implementation of IContentPayload<DetailedControlInformationType,DopNumberViewModel>

        /// <inheritdoc />
        public bool HasForType(DetailedControlInformationType loadedType)
        {
            return _dopPayload.HasForType(loadedType);
        }

        /// <inheritdoc />
        public bool AddType(DetailedControlInformationType loadedType)
        {
            return _dopPayload.AddType(loadedType);
        }

        /// <inheritdoc />
        public void Append(DetailedControlInformationType loadedType, DopNumberViewModel viewModel)
        {
            _dopPayload.Append(loadedType, viewModel);
        }

        /// <inheritdoc />
        public void Append(DetailedControlInformationType loadedType, IEnumerable<DopNumberViewModel> viewModels)
        {
            _dopPayload.Append(loadedType, viewModels);
        }

        /// <inheritdoc />
        public IReadOnlyList<DopNumberViewModel> GetResult(DetailedControlInformationType loadedType)
        {
            return _dopPayload.GetResult(loadedType);
        }

        /// <summary>
        /// This is explicit for the same reason. The DopNumber property reads the store directly
        /// and does not go through it.
        /// </summary>
        IReadOnlyList<DopNumberViewModel> IContentPayload<DetailedControlInformationType, DopNumberViewModel>.GetResult()
        {
            return _dopPayload.GetResult();
        }

        #endregion

        #region Implementation of IContentPayload<MaintenanceSettingsType,ControlReportMenuViewModel>

        /// <inheritdoc />
        public bool HasForType(MaintenanceSettingsType loadedType)
        {
            return _menusPayload.HasForType(loadedType);
        }

        /// <inheritdoc />
        public bool AddType(MaintenanceSettingsType loadedType)
        {
            return _menusPayload.AddType(loadedType);
        }

        /// <inheritdoc />
        public void Append(MaintenanceSettingsType loadedType, ControlReportMenuViewModel viewModel)
        {
            _menusPayload.Append(loadedType, viewModel);
        }

        /// <inheritdoc />
        public void Append(MaintenanceSettingsType loadedType, IEnumerable<ControlReportMenuViewModel> viewModels)
        {
            _menusPayload.Append(loadedType, viewModels);
        }

        /// <inheritdoc />
        public IReadOnlyList<ControlReportMenuViewModel> GetResult(MaintenanceSettingsType loadedType)
        {
            return _menusPayload.GetResult(loadedType);
        }

        /// <summary>
        /// This is explicit for the same reason. Menus reads the store directly and adds the
        /// ordering by menu number.
        /// </summary>
        IReadOnlyList<ControlReportMenuViewModel> IContentPayload<MaintenanceSettingsType, ControlReportMenuViewModel>.GetResult()
        {
            return _menusPayload.GetResult();
        }

        #endregion
    }
}
