/*
 * The central contract for working on a set of menu view models. A lifecycle is started from
 * device properties, a template or defaults, and single menu values are set or marked together
 * with their origin. Values are loaded and applied asynchronously, and navigation between menus
 * runs through the same object. It also exposes the restore manager, lifecycle, snapshot, lookups
 * and info presenter for those menus, and it is disposed asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Factories;
using Torvitec.BlueControl.Core.Menus.Conditions;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Info;
using Torvitec.BlueControl.Core.Menus.Journaling;
using Torvitec.BlueControl.Core.Navigation;
using Torvitec.BlueControl.Core.Storage.Restoration;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.Core.Threading;

namespace Torvitec.BlueControl.Core.Contexts
{
    public interface IMenuWorkingContext : IAsyncDisposable
    {
        IReadOnlyList<MenuBaseViewModel> MenuItems { get; }

        IEnumerable<MenuBaseViewModel> MenuItemsForFilter(IFilter<MenuBaseViewModel> filter);

        /// <summary>
        /// Device properties map a byte key to a sorted set of short values, and both levels stay
        /// in sorted order.
        /// </summary>
        void StartLifecycleWithDeviceProperties(
            SortedDictionary<byte, SortedSet<short>> deviceProperties, ValueOrigin origin);

        /// <summary>
        /// The menu filter is optional and defaults to null.
        /// </summary>
        void StartLifecycleWithTemplate(
            Template template, ValueOrigin origin, IFilter<Menu> filter = null);

        void StartLifecycleWithDefaults();

        /// <summary>
        /// Each of these three calls reports its outcome as a MenuChangeResult, and each takes the
        /// origin of the change.
        /// </summary>
        MenuChangeResult SetMenuValue(MenuIndex index, short value, ValueOrigin origin);
        MenuChangeResult MarkMenuValue(MenuIndex index, short value, ValueOrigin origin);
        MenuChangeResult MarkMenu(MenuIndex index, ValueOrigin origin);

        Task LoadAsync();
        Task<ApplyResult> ApplyAsync();

        event EventHandler<MenuValuesChangedEventArgs> DependentMenusChanged;

        Task NavigateDetail(MenuBaseViewModel sender);
        Task NavigateNext(MenuBaseViewModel sender);
        Task NavigateNext(MenuBaseViewModel sender, NavigationMode mode);
        Task NavigateNext(NavigationMode mode);
        Task<MenuBaseViewModel> NavigateTo(MenuIndex index, MenuPresentationMode presentationMode);
        Task<MenuBaseViewModel> NavigateTo(MenuIndex index);
        Task NavigateToFirstWithFilter(IFilter<MenuBaseViewModel> filter);

        void AddDetailNavigation(ICombinedMenuViewModelFactory factory);

        IRestoreable RestoreManager { get; }
        IMenuLifecycle Lifecycle { get; }
        IMenuValuesSnapshot Snapshot { get; }
        IMenuIdentifierLookup IdentifierLookup { get; }
        IMenuAvailabilityLookup AvailabilityLookup { get; }
        IMenuInfoPresenter InfoPresenter { get; }
        /// <summary>
        /// Returns the current short value of one menu, looked up by index.
        /// </summary>
        short CurrentMenuValueAt(MenuIndex menuIndex);
    }

}
