/*
 * View model for the maintenance settings page. It loads device properties into the context
 * lifecycle and lists the context menus, optionally narrowed by a search query. Users can transmit
 * changes, revert them, or save the current state as a template. A restore point is taken after a
 * load that returned data, after a successful transmit and after a revert. Revert therefore always
 * returns to the last of those states. IsModified is re-raised when dependent menus change and
 * after transmits that return a result. OnContextInitialized subscribes to the context, and
 * Dispose unsubscribes it and disposes both the context and the observer.
 */
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Conditions;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Filters;
using Torvitec.BlueControl.Core.Menus.Journaling;
using Torvitec.BlueControl.Core.Menus.Search;
using Torvitec.BlueControl.Core.Menus.Timing.Initialization;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using Torvitec.Core;
using Torvitec.Core.Linq;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BlueControl.Core.Extensions.MvvmCross.IoC;
using Torvitec.BlueControl.Core.Navigation;
using Torvitec.BlueControl.Core.Pipelining.Payload;
using Torvitec.BlueControl.Core.ManualControl.Stages;
using Torvitec.BlueControl.Core.Storage.Restoration;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.App.Core.Input;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.BlueControl.Core.Extensions.MvvmCross;
using Torvitec.App.Core.BlueConnect.Api.Model;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
    public class MaintenanceSettingsViewModel : ContentLoadingViewModel<IConnectionAwareContext>, IFooterSupporting<SingleButtonViewModel>, IHeaderSupporting<TwoButtonsViewModel>, IModificationIndication
    {
        #region Private fields

        private readonly IAuthorizationService _authorizationService;
        private readonly IMvxIoCProvider _ioCProvider;
        private readonly IMvxLog _log;
        private readonly IUserDialogs _userDialogs;

        private IMvxAsyncCommand _saveTemplateCommand;
        private IMvxAsyncCommand _navigateToResetMenuCommand;

        /// <summary>
        /// Created in OnContextInitialized, so it stays null until a context exists. ViewAppeared
        /// and Dispose both allow for that.
        /// </summary>
        private AutoChangedMenusObserver _changedMenusObserver;
        private string _searchQuery;
        /// <summary>
        /// Snapshot that RevertChanges restores. It is replaced after every load that returns data,
        /// every successful transmit and every revert.
        /// </summary>
        private IRestorePoint _restorePoint;

        #endregion

        #region Construction

        public MaintenanceSettingsViewModel(IMvxLogProvider logProvider,
                                            IMvxIoCProvider ioCProvider,
                                            IUserDialogs userDialogs,
                                            IAuthorizationService authorizationService)
            : base(logProvider, userDialogs)
        {
            Guard.NotNull(ioCProvider, nameof(ioCProvider));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(authorizationService, nameof(authorizationService));

            _log = logProvider.GetLogFor(this);
            _ioCProvider = ioCProvider;
            _userDialogs = userDialogs;
            _authorizationService = authorizationService;

            // The header commands carry no CanExecute. The SendSettingsCommand and
            // RevertChangesCommand properties run the same methods but only when IsService is
            // true.
            Title = Strings.ServiceAndMaintenanceSettingsTitle;

            HeaderViewModel = new TwoButtonsViewModel
            {
                Title = Strings.ServiceAndMaintenanceSettingsTransmitMenuChanges,
                FirstButtonText = Strings.TransmitMenuChanges,
                FirstCommand = new MvxAsyncCommand(TriggerTransmit),
                SecondButtonText = Strings.RevertMenuChanges,
                SecondCommand = new MvxAsyncCommand(RevertChanges)
            };

            // The base class uses this flag to decide whether content is loaded again when the
            // page reappears.
            ReloadOnReappear = false;
        }

        #endregion

        #region IFooterSupporting

        public SingleButtonViewModel FooterViewModel { get; set; }

        #endregion

        #region IHeaderSupporting

        public TwoButtonsViewModel HeaderViewModel { get; }

        #endregion
        
        #region Menus

        public IEnumerable<MenuBaseViewModel> Menus
        {
            get
            {
                // A null or empty query shows every context menu. Otherwise only menus that the
                // search visitor whitelists for the query are kept, matched through each view
                // model's Model.
                if (SearchQuery != null && !SearchQuery.IsEmpty())
                {
                    var whitelist = new MenuSearchVisitor(SearchQuery, Context.Lifecycle).MenusForQuery;
                    return new WhitelistFilter(whitelist).Filter(Context.MenuItems, m => m.Model);
                }

                return Context.MenuItems;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// A new command instance is created on every read. Its CanExecute checks the Service role
        /// at the moment it is queried.
        /// </summary>
        public IMvxAsyncCommand SendSettingsCommand => new MvxAsyncCommand(TriggerTransmit, () => IsService);

        public IMvxAsyncCommand RevertChangesCommand => new MvxAsyncCommand(RevertChanges, () => IsService);

        public bool IsService => _authorizationService.CurrentContext
            .IsGranted(Role.Service);

        /// <summary>
        /// Created lazily once and cached in the field, unlike the two commands above.
        /// </summary>
        public IMvxAsyncCommand SaveTemplateCommand =>
            _saveTemplateCommand ?? (_saveTemplateCommand = new MvxAsyncCommand(TriggerSaveTemplate));

        public IMvxAsyncCommand NavigateToResetMenuCommand =>
            _navigateToResetMenuCommand ?? (_navigateToResetMenuCommand = new MvxAsyncCommand(OnNavigateToResetMenu));

        #endregion

        #region IModificationIndication

        /// <summary>
        /// Reads the lifecycle directly, so bindings only see a change when
        /// RaiseIsModifiedPropertyChanged fires.
        /// </summary>
        public bool IsModified => Context.Lifecycle.HasPendingChanges();

        #endregion

        #region Search

        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                SetProperty(ref _searchQuery, value);
                // Menus is computed from SearchQuery, so its change notification has to follow
                // every assignment.
                RaisePropertyChanged(() => Menus);
            }
        }

        #endregion

        #region Content loading

        protected override async Task<LoadResult> LoadContent(CancellationToken pageDisappearingCancellationToken)
        {
            // Context must be set before loading, because the device and lifecycle are both read
            // through it.
            ThrowIfNoContext();

            var data = await Context.Device.LoadPropertiesAsync().ConfigureAwait(false);
            // With no properties the lifecycle is not started and no restore point is taken, so
            // _restorePoint keeps its previous value.
            if (data.IsEmpty())
                return LoadResult.IsEmpty;

            // The loaded values are marked as Initial origin, which sets the baseline that later
            // edits are compared against.
            Context.StartLifecycleWithDeviceProperties(data, ValueOrigin.Initial);

            UpdateRestorePoint();
            return LoadResult.HasFullContent;
        }

        /// <summary>
        /// The exception is ignored, so the user always sees the same localized failure text.
        /// </summary>
        protected override string FormatContentLoadFailureMessage(Exception ex)
        {
            return Strings.ServiceAndMaintenanceLoadfailure;
        }

        #endregion

        #region Appearance

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Skipped when no context has been initialized yet. Failures of the asynchronous
            // prompt are intercepted rather than left unobserved.
            _changedMenusObserver?
                .AskNavigateToAutoChangedMenusConfiguration()
                .InterceptFailures();
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing before disposing the context keeps a disposed view model from
            // receiving later change events.
            Context.DependentMenusChanged -= OnDependentMenusChanged;
            Context.Dispose();

            _changedMenusObserver?.Dispose();
            _changedMenusObserver = null;

            base.Dispose(disposing);
        }

        #endregion

        #region Context

        protected override void OnContextInitialized(IConnectionAwareContext context)
        {
            Context.DependentMenusChanged += OnDependentMenusChanged;
            _changedMenusObserver = new AutoChangedMenusObserver(_ioCProvider, context);
        }

        #endregion

        #region Transmission

        /// <summary>
        /// A successful transmit takes a new restore point, so a later revert does not undo what
        /// the device has accepted.
        /// </summary>
        private async Task TriggerTransmit()
        {
            try
            {
                var result = await Context.ApplyAsync().ConfigureAwait(false);
                if (result.Successful)
                {
                    _userDialogs.Toast(Strings.MenuChangesAccepted);
                    RaiseIsModifiedPropertyChanged();
                    UpdateRestorePoint();
                    return;
                }

                // A failed following-procedure stage leads to an alert and then a disconnect
                // without a confirmation prompt. This branch does not raise IsModified.
                if (result.StageFailed<FollowingProcedureStage>())
                {
                    await _userDialogs
                        .AlertAsync(Strings.ServiceAndMaintenanceLearningTripFailedUnteachedControl)
                        .ConfigureAwait(false);

                    await DisconnectCommand.ExecuteAsync(Connection.Confirmation.None).ConfigureAwait(false);
                    return;
                }

                _userDialogs.Toast(Strings.MenuChangesFailed);
                RaiseIsModifiedPropertyChanged();
            }
            catch (ErrorException ex)
            {
                _log.Error(ex.Message);
                _userDialogs.Toast(Strings.MenuChangesFailed);
            }
        }

        #endregion

        #region Revert

        private async Task RevertChanges()
        {
            try
            {
                // Goes back to the last restore point and then takes a new one, so a second revert
                // starts from the restored state.
                await Context.RestoreManager.RestoreAsync(_restorePoint).ConfigureAwait(false);
                UpdateRestorePoint();
            }
            catch (ErrorException ex)
            {
                _log.Error(ex.Message);
                _userDialogs.Toast(Strings.RevertMenuChangesFailed);
            }
        }
        #endregion

        #region Template

        private async Task TriggerSaveTemplate()
        {
            // MenuConcept is registered in the child container so that SaveAsTemplateCommand can
            // be constructed from it. The command then receives the context snapshot.
            var container = _ioCProvider.CreateChildContainer();
            container.RegisterSingleton(Context.Lifecycle.MenuConcept);

            await new CommandFactory(container)
                .Create<SaveAsTemplateCommand>()
                .ExecuteAsync(Context.Snapshot)
                .ConfigureAwait(false);
        }
        #endregion

        #region Navigate to reset menu

        private Task OnNavigateToResetMenu()
        {
            // Moves to the first context menu that passes the reset-control filter, converted so
            // it can apply to view models.
            return Context.NavigateToFirstWithFilter(new ResetControlMenuFilter().ToViewModelFilter());
        }

        #endregion

        #region Changed

        private void OnDependentMenusChanged(object sender, MenuValuesChangedEventArgs e)
        {
            RaiseIsModifiedPropertyChanged();
        }

        private void RaiseIsModifiedPropertyChanged()
        {
            RaisePropertyChanged(() => IsModified);
        }

        #endregion

        #region Restore Point

        private void UpdateRestorePoint()
        {
            _restorePoint = Context.RestoreManager.CreateRestorePoint();
        }

        #endregion
    }
}
