/*
 * Binds a fixed list of menu view models to a replaceable menu lifecycle and routes every value
 * change through that lifecycle. After a change it notifies dependent view models and raises
 * DependentMenusChanged with the earlier snapshot and a restore point. A StartLifecycle method
 * must run first: it applies values, then creates time mediators and initializes view model
 * dependencies. Restore points hold cloned lifecycles, and restoring swaps in a fresh clone and
 * refreshes every menu. Navigation first passes a view model through the first accepting combined
 * factory, and on dispose the menus are prepared again against the parent context, if one is
 * attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Disposables;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Factories;
using Torvitec.BlueControl.Core.Menus.Conditions;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Info;
using Torvitec.BlueControl.Core.Menus.Journaling;
using Torvitec.BlueControl.Core.Menus.Timing.Initialization;
using Torvitec.BlueControl.Core.Navigation;
using Torvitec.BlueControl.Core.Storage.Restoration;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore.Collections.ObjectModel;
using Torvitec.Core;
using Torvitec.Core.Linq;
using Torvitec.Core.Threading;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Core.Contexts
{
    public abstract class BaseMenuWorkingContext : SafeAsyncDisposable, IMenuWorkingContext, IRestoreable
    {
        #region Properties

        /// <summary>
        /// Holds 0 or 1 and is changed only through Interlocked, as a reentrancy guard for
        /// SetMenuValue. Only the outermost call moves it from 0 to 1, so only that call takes a
        /// snapshot and restore point and raises DependentMenusChanged. Nested calls made during
        /// ApplyValue or notifications find 1 and skip that step.
        /// </summary>
        private int _notifyingSaved;

        protected IMvxNavigationService NavigationService { get; }

        protected IMvxIoCProvider IocProvider { get; }

        protected IMenuWorkingContext Parent { get; private set; }

        public IMenuLifecycle Lifecycle { get; private set; }

        /// <summary>
        /// These three are read from the current Lifecycle on every access, so they follow
        /// OverwriteLifecycle without further work.
        /// </summary>
        public IMenuValuesSnapshot Snapshot => Lifecycle.Values;

        public IMenuIdentifierLookup IdentifierLookup => Lifecycle.IdentifierLookup;

        public IMenuAvailabilityLookup AvailabilityLookup => Lifecycle.AvailabilityLookup;

        /// <summary>
        /// The list is fixed at construction, but Prepare can later point each item at another
        /// context.
        /// </summary>
        public IReadOnlyList<MenuBaseViewModel> MenuItems { get; }
        public IMenuInfoPresenter InfoPresenter { get; }
        public IRestoreable RestoreManager => this;

        /// <summary>
        /// Checked in registration order, and the first factory that accepts a view model wins.
        /// </summary>
        private readonly List<ICombinedMenuViewModelFactory> _combinedMenuViewModelFactories =
            new List<ICombinedMenuViewModelFactory>();

        /// <summary>
        /// Keyed by the restore point itself. Each CreateRestorePoint call adds an entry, and
        /// RestoreAsync accepts only points found here.
        /// </summary>
        private readonly KeyedCollection<IRestorePoint, LifecycleRestorePoint> _restorePoints =
            new SelfKeyedCollection<IRestorePoint, LifecycleRestorePoint>();

        #endregion Properties

        #region Events

        /// <summary>
        /// Raised after an outermost SetMenuValue, after every Mark, and once per menu from
        /// RaiseMenusChanged.
        /// </summary>
        public event EventHandler<MenuValuesChangedEventArgs> DependentMenusChanged;

        #endregion Events

        #region Constructors

        protected BaseMenuWorkingContext(
            IMvxNavigationService navigationService,
            IMenuLifecycle lifecycle,
            IEnumerable<MenuBaseViewModel> menusEnumerable,
            IMvxIoCProvider iocProvider)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(lifecycle, nameof(lifecycle));
            Guard.NotNull(menusEnumerable, nameof(menusEnumerable));
            Guard.NotNull(iocProvider, nameof(iocProvider));

            NavigationService = navigationService;
            Lifecycle = lifecycle;
            IocProvider = iocProvider;
            // Must follow the Lifecycle assignment, because CreateInfoPresenter reads
            // Lifecycle.IdentifierLookup and Lifecycle.MenuConcept.
            InfoPresenter = CreateInfoPresenter();

            // Rejects null items, and ToList enumerates the input only once before the items are
            // prepared against this context.
            var menus = Guard.ItemsNotNull(menusEnumerable, nameof(menusEnumerable)).ToList();
            UpdateMenusContext(menus, this);

            MenuItems = new ReadOnlyCollection<MenuBaseViewModel>(menus);
        }

        #endregion Constructors

        #region Methods

        public short CurrentMenuValueAt(MenuIndex menuIndex)
        {
            return Snapshot[menuIndex].Value;
        }

        /// <summary>
        /// Re-prepares every menu with this context so the view models pick up the new lifecycle.
        /// Snapshot and both lookups follow it automatically.
        /// </summary>
        internal void OverwriteLifecycle(IMenuLifecycle lifecycle)
        {
            Lifecycle = lifecycle;
            UpdateMenusContext(MenuItems, this);
        }

        public void AttachToParent(IMenuWorkingContext parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Menus go back to the parent context so they keep working after this context is gone.
        /// Without a parent they stay prepared against this one.
        /// </summary>
        protected override Task DisposeAsync(bool disposing)
        {
            if (Parent != null)
                UpdateMenusContext(MenuItems, Parent);

            return Task.CompletedTask;
        }

        public virtual void AfterMenuChanged(MenuValue menu)
        {
            // left blank
        }

        /// <summary>
        /// Example: if the index already holds 5 and 5 is set again, the result is Ignored and the
        /// lifecycle is untouched. If the index is missing from the snapshot, the value is still
        /// applied.
        /// </summary>
        public MenuChangeResult SetMenuValue(MenuIndex index, short value, ValueOrigin origin)
        {
            var originalSnapshot = default(MenuValuesSnapshot);
            var originalRestorePoint = default(IRestorePoint);

            if (Snapshot.TryGetMenuValueAtIndex(index, out var currentMenu) && currentMenu.Value == value)
                return MenuChangeResult.Ignored;

            var valueChanged = TryLockSetMenuValue();
            if (valueChanged)
            {
                // Both are captured before ApplyValue, so the event can compare the old values
                // with the new ones and offer a return to the state before the change.
                originalSnapshot = new MenuValuesSnapshot(Snapshot);
                originalRestorePoint = CreateRestorePoint();
            }

            var menuValue = new MenuValue(index, value);
            var result = Lifecycle.ApplyValue(menuValue, origin);
            // Dependent view models are notified while the guard is still held. Any SetMenuValue
            // they trigger is therefore nested, and its changes show up in the outer call's
            // comparison.
            NotifyValueChangedToDependentMenus(menuValue);

            if (valueChanged)
            {
                UnlockSetMenuValue();
                RaiseDependentMenusChanged(index, originalSnapshot, originalRestorePoint);
            }

            // AfterMenuChanged receives the value read back from the snapshot after applying, not
            // the requested value.
            AfterMenuChanged(Snapshot[index]);
            return result;
        }

        public MenuChangeResult MarkMenuValue(MenuIndex index, short value, ValueOrigin origin)
        {
            return Mark(index, value, () => Lifecycle.Mark(new MenuValue(index, value), origin));
        }

        public MenuChangeResult MarkMenu(MenuIndex index, ValueOrigin origin)
        {
            // No value is given, so the MenuValue passed to the view model and to AfterMenuChanged
            // carries -1.
            return Mark(index, -1, () => Lifecycle.Mark(index, origin));
        }

        /// <summary>
        /// Unlike SetMenuValue, this skips the equality check and the reentrancy guard. It notifies
        /// only the first view model with this index, not its dependents.
        /// </summary>
        private MenuChangeResult Mark(MenuIndex index, short value, Func<MenuChangeResult> markLifecycleChange)
        {
            var result = markLifecycleChange();

            var viewModel = MenuItems.FirstOrDefault(vm => vm.MenuIndex == index);
            var menuValue = new MenuValue(index, value);

            viewModel?.NotifyValueChanged(menuValue, Snapshot);
            // The current snapshot serves as the original, so the reported list of changed indexes
            // is empty. The restore point is taken after the mark and captures the marked state.
            RaiseDependentMenusChanged(index, Snapshot, CreateRestorePoint());
            AfterMenuChanged(menuValue);

            return result;
        }

        public async Task<ApplyResult> ApplyAsync()
        {
            // View models are told their values were persisted only when the result of
            // OnApplyAsync evaluates as true.
            var result = await OnApplyAsync().ConfigureAwait(false);
            if (result)
            {
                MenuItems.Each(vm =>
                {
                    vm.NotifyValuePersisted();
                });
            }
            return result;
        }

        private bool TryLockSetMenuValue()
        {
            // Returns true only if the flag was 0 and is now 1.
            return Interlocked.CompareExchange(ref _notifyingSaved, 1, 0) == 0;
        }

        private void UnlockSetMenuValue()
        {
            // Resets the flag only if it is 1.
            Interlocked.CompareExchange(ref _notifyingSaved, 0, 1);
        }

        protected void RaiseDependentMenusChanged(
            MenuIndex index,
            IMenuValuesSnapshot originalSnapshot,
            IRestorePoint restorePoint)
        {
            // Example: originally 3=1 and 4=2, now 3=2 and 4=5, index 3. Index 3 is removed, so
            // the changed list is [4].
            var changedIndexes =
                Snapshot
                    .MenuIndexesForValueDifferencesTo(originalSnapshot)
                    .Except(index);

            DependentMenusChanged?.Invoke(
                this,
                new MenuValuesChangedEventArgs(originalSnapshot, changedIndexes, index, restorePoint));
        }

        protected void RaiseMenusChanged()
        {
            // Menus whose index has no value are skipped. Each remaining menu is refreshed and
            // gets its own event with no changed indexes and a new restore point, so one restore
            // point is created per menu.
            if (MenuItems.IsNullOrEmpty())
                return;

            foreach (var menu in MenuItems)
            {
                if (!Lifecycle.Values.TryGetMenuValueAtIndex(menu.MenuIndex, out var value))
                    continue;

                menu.NotifyValueChanged(value, Lifecycle.Values);
                menu.RaiseAllPropertiesChanged();

                DependentMenusChanged?.Invoke(this, new MenuValuesChangedEventArgs(
                    Lifecycle.Values,
                    new List<MenuIndex>(),
                    menu.MenuIndex,
                    CreateRestorePoint()));
            }
        }

        protected virtual Task<ApplyResult> OnApplyAsync()
        {
            return Task.FromResult(ApplyResult.Success);
        }

        private void NotifyValueChangedToDependentMenus(MenuValue value)
        {
            // Only view models whose DependsOn returns true are notified. The changed menu itself
            // is included only if it depends on its own index.
            foreach (var item in MenuItems.Where(vm => vm.DependsOn(value.Index)))
                item.NotifyValueChanged(value, Snapshot);
        }

        public virtual Task NavigateNext(MenuBaseViewModel sender)
        {
            return NavigateNext(sender, NavigationMode.Forward);
        }

        public abstract Task NavigateNext(MenuBaseViewModel sender, NavigationMode mode);

        public virtual Task NavigateNext(NavigationMode mode)
        {
            return Task.CompletedTask;
        }

        public virtual Task LoadAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Example: items A, B, C, D with current B, where C is unavailable and D is available,
        /// returns D. If the current menu is last, or is missing from the filtered list, SkipWhile
        /// consumes everything and the result is null.
        /// </summary>
        protected MenuBaseViewModel FirstAvailableMenuAfter(
            MenuBaseViewModel currentMenu,
            IFilter<MenuBaseViewModel> menuFilter = null)
        {
            Guard.NotNull(currentMenu, nameof(currentMenu));

            var items = menuFilter?.Filter(MenuItems) ?? MenuItems;

            return items
                .SkipWhile(m => !ReferenceEquals(m, currentMenu))
                .Skip(1)
                .FirstOrDefault(m => m.IsAvailable);
        }

        private void UpdateMenusContext(IEnumerable<MenuBaseViewModel> menus, IMenuWorkingContext context)
        {
            menus = Guard.ItemsNotNull(menus, nameof(menus));
            Guard.NotNull(context, nameof(context));

            menus.Each(item => item.Prepare(context));
        }

        private void CreateTimeMediators()
        {
            // Uses the subclass's TimestampMediatorInitializer, which defaults to None.
            var createTimeMediators = new CreateTimeMediatorsCommand(this, IocProvider);
            createTimeMediators.Execute(TimestampMediatorInitializer);
        }

        private IMenuInfoPresenter CreateInfoPresenter()
        {
            // Registering in a child container keeps the identifier lookup and menu concept
            // singletons out of the shared provider while MenuInfoPresenter is constructed with
            // them.
            var child = IocProvider
                .CreateChildContainer();

            child
                .RegisterSingleton(Lifecycle.IdentifierLookup);

            child
                .RegisterSingleton(Lifecycle.MenuConcept);

            return child
                .IoCConstruct<MenuInfoPresenter>();
        }

        #endregion Methods

        #region TimeMediation

        protected virtual ITimestampMediatorInitializer TimestampMediatorInitializer =>
            TimestampMediatorInitializers.None;

        #endregion TimeMediation

        #region Navigation compatibility

        public void AddDetailNavigation(ICombinedMenuViewModelFactory factory)
        {
            Guard.NotNull(factory, nameof(factory));
            _combinedMenuViewModelFactories.Add(factory);
        }

        /// <summary>
        /// NavigateToFirstWithFilter calls this, so an override changes which menu it picks.
        /// </summary>
        public virtual IEnumerable<MenuBaseViewModel> MenuItemsForFilter(IFilter<MenuBaseViewModel> filter)
        {
            Guard.NotNull(filter, nameof(filter));
            return filter.Filter(MenuItems);
        }

        #endregion Navigation compatibility

        #region Lifecylce control

        public void StartLifecycleWithDeviceProperties(
            SortedDictionary<byte, SortedSet<short>> deviceProperties,
            ValueOrigin origin)
        {
            Guard.ItemsNotNull(deviceProperties, nameof(deviceProperties));
            // Converts the sorted map of byte keys to short sets into a values snapshot before
            // starting.
            var values = deviceProperties.FromDeviceProperties();
            StartLifecycleWithValues(values, origin);
        }

        public void StartLifecycleWithTemplate(
            Templating.Template template,
            ValueOrigin origin,
            IFilter<Menus.Concept.Menu> filter = null)
        {
            Guard.NotNull(template, nameof(template));

            // Defaults are applied first, so menus the template lacks or the filter excludes keep
            // their default values.
            Lifecycle.ApplyDefaultValues();

            if (filter == null)
                filter = Menus.Filters.MenuFilters.TemplateConfiguration;

            Lifecycle.ApplyValues(template.Snapshot, origin, filter);
            OnLifecycleStarted();
        }

        private void StartLifecycleWithValues(IMenuValuesSnapshot values, ValueOrigin origin)
        {
            Lifecycle.ApplyValues(values, origin);
            OnLifecycleStarted();
        }

        public void StartLifecycleWithDefaults()
        {
            Lifecycle.ApplyDefaultValues();
            OnLifecycleStarted();
        }

        /// <summary>
        /// An override that skips the base call leaves the view models uninitialized.
        /// </summary>
        protected virtual void OnLifecycleStarted()
        {
            InitializeViewModels();
        }

        private void InitializeViewModels()
        {
            var values = Snapshot;
            // Time mediators are created before view model dependencies are initialized from the
            // snapshot.
            CreateTimeMediators();
            MenuItems.Each(vm => vm.InitializeDependencies(values));
        }

        #endregion Lifecylce control

        #region Navigation

        public virtual Task NavigateDetail(MenuBaseViewModel sender)
        {
            // The navigation service receives the factory-made view model when a factory accepts
            // the sender, otherwise the sender itself.
            var viewModel = DetermineNavigatableViewModelFor(sender);

            return NavigationService.Navigate(viewModel);
        }

        public virtual Task NavigateToFirstWithFilter(IFilter<MenuBaseViewModel> filter)
        {
            Guard.NotNull(filter, nameof(filter));

            var firstMenu = MenuItemsForFilter(filter).FirstOrDefault();

            // If the filter yields no menu, nothing is navigated and a completed task is returned.
            if (!ReferenceEquals(firstMenu, null))
                return NavigateDetail(firstMenu);

            return Task.CompletedTask;
        }

        protected MenuBaseViewModel DetermineNavigatableViewModelFor(MenuBaseViewModel viewModel)
        {
            var vmFactory = _combinedMenuViewModelFactories.FirstOrDefault(n => n.Accepts(viewModel));

            if (vmFactory == null)
                return viewModel;

            viewModel = vmFactory.Create(viewModel, this);
            // A view model built by a factory has not been prepared yet, so it is bound to this
            // context here.
            viewModel.Prepare(this);

            return viewModel;
        }

        #endregion Navigation

        #region View State

        /// <summary>
        /// Holds a cloned lifecycle that is never made live directly; RestoreAsync always installs
        /// a further clone of it.
        /// </summary>
        private class LifecycleRestorePoint : IRestorePoint
        {
            public IMenuLifecycle Lifecycle { get; }

            public LifecycleRestorePoint(IMenuLifecycle lifecycle)
            {
                Guard.NotNull(lifecycle, nameof(lifecycle));
                Lifecycle = lifecycle;
            }
        }

        public virtual IRestorePoint CreateRestorePoint()
        {
            // Cloning means later changes to the live lifecycle leave this restore point as it
            // was.
            var restorePoint = new LifecycleRestorePoint(Lifecycle.Clone());
            _restorePoints.Add(restorePoint);

            return restorePoint;
        }

        /// <summary>
        /// Returns false for a restore point this context did not create. A restore makes a clone
        /// of the stored lifecycle the live one, so later changes leave the restore point as it was.
        /// </summary>
        public virtual Task<bool> RestoreAsync(IRestorePoint restorePoint)
        {
            Guard.NotNull(restorePoint, nameof(restorePoint));
            
            if (!_restorePoints.Contains(restorePoint))
                return Task.FromResult(false);

            var lifecycle = _restorePoints[restorePoint].Lifecycle;

            OverwriteLifecycle(lifecycle.Clone());
            // After the swap, every menu is refreshed against the restored values.
            RaiseMenusChanged();

            return Task.FromResult(true);
        }

        #endregion View State

        #region ViewModel Navigation

        public virtual async Task<MenuBaseViewModel> NavigateTo(MenuIndex index, MenuPresentationMode presentationMode)
        {
            // The view model is resolved through the combined factories before NavigateNext runs
            // in forward mode. The method returns the resolved view model, which may be a new one
            // made by a factory.
            var viewModel = MenuItems.FirstOrDefault(m => m.MenuIndex == index);

            viewModel = DetermineNavigatableViewModelFor(viewModel);

            await NavigateNext(viewModel).ConfigureAwait(false);

            return viewModel;
        }

        public Task<MenuBaseViewModel> NavigateTo(MenuIndex index)
        {
            return NavigateTo(index, MenuPresentationMode.Default);
        }

        #endregion ViewModel Navigation
    }
}
