/*
 * Runs a review pass over menus whose values were changed automatically, as a child working
 * context of another context. Menu lookups and navigation default to a whitelist of menu indexes.
 * The whitelist grows when dependent menus change and shrinks as each menu is left with
 * NavigateNext, and every change is announced through DefaultFilterChanged with a fresh view-model
 * filter. Applying copies this context's lifecycle onto a parent that is a BaseMenuWorkingContext
 * and marks the changes as applied. Disposing without that mark restores the values held by the
 * restore point through the parent's restore manager.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Filters;
using Torvitec.BlueControl.Core.Navigation;
using Torvitec.BlueControl.Core.Storage.Restoration;
using Torvitec.BlueControl.Core.ViewModels;
using Torvitec.Core;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;

namespace Torvitec.BlueControl.Core.Menus.Conditions
{
    public class AutoChangedMenusContext : BaseMenuWorkingContext
    {
        private readonly IMvxLog _logger;

        /// <summary>
        /// Shared, mutable whitelist of menu indexes still to review; NavigateNext removes entries
        /// from it and OnDependentMenusChanged adds entries to it.
        /// </summary>
        private readonly WhitelistFilter _defaultFilter;
        private readonly IRestorePoint _previousValues;
        /// <summary>
        /// Set only when the parent accepted the lifecycle; DisposeAsync reads it to decide whether
        /// to roll back.
        /// </summary>
        private bool _changesWereApplied;

        public event EventHandler<IFilter<MenuBaseViewModel>> DefaultFilterChanged;

        public AutoChangedMenusContext(IMvxNavigationService navigationService,
                                       IMenuLifecycle lifecycle,
                                       IEnumerable<MenuBaseViewModel> menusEnumerable,
                                       IRestorePoint previousValues,
                                       WhitelistFilter whitelistFilter,
                                       IMvxLogProvider logProvider,
                                       IMvxIoCProvider iocProvider)
            : base(navigationService, lifecycle, menusEnumerable, iocProvider)
        {
            Guard.NotNull(previousValues, nameof(previousValues));
            Guard.NotNull(whitelistFilter, nameof(whitelistFilter));
            Guard.NotNull(logProvider, nameof(logProvider));

            _previousValues = previousValues;
            _defaultFilter = whitelistFilter;
            _logger = logProvider.GetLogFor(this);

            // Routes dependent-menu changes reported by the base context into the whitelist.
            DependentMenusChanged += OnDependentMenusChanged;
        }

        public override IEnumerable<MenuBaseViewModel> MenuItemsForFilter(IFilter<MenuBaseViewModel> filter = null)
        {
            // A null filter falls back to the current whitelist, so callers see only menus
            // awaiting review; an explicit filter is passed to the base instead, and the whitelist
            // plays no part.
            return base.MenuItemsForFilter(filter ?? _defaultFilter.ToViewModelFilter());
        }

        public override Task NavigateToFirstWithFilter(IFilter<MenuBaseViewModel> filter = null)
        {
            return base.NavigateToFirstWithFilter(filter ?? _defaultFilter.ToViewModelFilter());
        }

        public override async Task NavigateNext(MenuBaseViewModel sender, NavigationMode mode)
        {
            // Close the current view model regardless of weather it is "the last one" of the
            // filtering criteria
            await NavigationService.Close(sender).ConfigureAwait(false);

            // Remove reports whether the model was in the whitelist, so listeners are notified
            // only when the set actually shrank; the view model has been closed first either way.
            if (_defaultFilter.Remove(sender.Model))
            {
                // Filtering criteria changed
                DefaultFilterChanged?.Invoke(this, _defaultFilter.ToViewModelFilter());
            }
        }

        protected override Task<ApplyResult> OnApplyAsync()
        {
            // Apply changes to the parent
            ApplyLifecycleToParent(Lifecycle);

            // Some kind of a hack: asynchronous method, that has no scope. Just want to return a 
            // value wrapped up safely into a Task
            return Task.FromResult(ApplyResult.Success);
        }

        protected override async Task DisposeAsync(bool disposing)
        {
            // Without a successful apply, the values are returned to the restore point before the
            // base disposal runs.
            if (!_changesWereApplied)
            {
                // Restore the previous values, when the changes were not applied
                await Parent.RestoreManager.RestoreAsync(_previousValues).ConfigureAwait(false);
            }

            await base.DisposeAsync(disposing).ConfigureAwait(false);
        }

        private void OnDependentMenusChanged(object sender, MenuValuesChangedEventArgs eventArgs)
        {
            _defaultFilter.Add(eventArgs.ChangedMenuIndexes);

            DefaultFilterChanged?.Invoke(this, _defaultFilter.ToViewModelFilter());
        }

        private void ApplyLifecycleToParent(IMenuLifecycle lifecycle)
        {
            if (Parent == null)
            {
                return;
            }

            // Only a BaseMenuWorkingContext parent exposes OverwriteLifecycle. Any other parent
            // type is logged and left unchanged, which leaves the flag false, so DisposeAsync
            // later restores the previous values.
            if (Parent is BaseMenuWorkingContext parent)
            {
                parent.OverwriteLifecycle(lifecycle);

                _changesWereApplied = true;
            }
            else
            {
                _logger.Warn("Could not apply changes to context of type " + Parent.GetType().Name + ". Expected context of type " + typeof(BaseMenuWorkingContext).Name);
            }
        }
    }
}
