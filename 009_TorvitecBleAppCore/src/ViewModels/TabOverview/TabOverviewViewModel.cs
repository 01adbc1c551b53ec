/*
 * Builds the child page view models for one appliance and shows them as tabs in a fixed category
 * order. Prepare stores the appliance, sets the title and creates the children through the view
 * model locator. Appliance detail and settings are always created. Diagnostics is created only for
 * admin keys and a settings type other than the Hetsbt one. ShowChildViewModelsAsync navigates to
 * all children at once, FocusedCategory and its integer index track the selected tab, and Dispose
 * disposes each child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Core.ViewModels.TabOverview
{
    /// <summary>
    /// VM für "Service und Wartung"
    /// Zeigt alle Children als nebeneinander geordnete Tabs.
    /// NOC-395
    /// </summary>
    public class TabOverviewViewModel : PageViewModel<ApplianceParameter>, IHasCloseCommand
    {
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IKeyChainService _keyChainService;

        private readonly IMvxViewModelLocator _locator;
        private readonly IMvxIoCProvider _iocProvider;

        private IAppliance _appliance;
        private TabOverviewCategory _focusedCategory;
        private ICommand? _closeCommand;
        /// <summary>
        /// The display order of the tabs. A category's position in this list decides where its
        /// child appears.
        /// </summary>
        private IReadOnlyList<TabOverviewCategory> ServiceAndMaintenanceCategoriesOrder { get; set; }
                = new[] { TabOverviewCategory.ApplianceDetail,
                          TabOverviewCategory.ApplianceSettings,
                          TabOverviewCategory.BasicDiagnosticData };

        // NOC-384
        private readonly Dictionary<TabOverviewCategory, IMvxViewModel> _children = new Dictionary<TabOverviewCategory, IMvxViewModel>();

        public TabOverviewViewModel(
            IMvxExtendedNavigationService navigationService,
            IKeyChainService keyChainService,
            IMvxViewModelLocatorCollection locatorCollection,
            IMvxIoCProvider iocProvider)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(keyChainService, nameof(keyChainService));
            Guard.NotNull(locatorCollection, nameof(locatorCollection));
            Guard.NotNull(iocProvider, nameof(iocProvider));

            // The default locator is looked up once, here, and reused for every child.
            _locator = locatorCollection.FindViewModelLocator(null);
            _iocProvider = iocProvider;

            _navigationService = navigationService;
            _keyChainService = keyChainService;
        }

        public TabOverviewCategory FocusedCategory
        {
            get => _focusedCategory;
            set
            {
                Guard.ValueExists(value);

                // The index is raised only on a real change, so bindings to either property stay
                // in step.
                if (SetProperty(ref _focusedCategory, value, nameof(FocusedCategory)))
                    RaisePropertyChanged(() => FocusedChildViewModelIndex);
            }
        }

        /// <summary>
        /// Returns the index of the focused ViewModel.
        /// </summary>
        public int FocusedChildViewModelIndex
        {
            // The tab index is the enum's numeric value. Setting an index casts it back, so index
            // 2 selects the category whose value is 2.
            get => (int)FocusedCategory;
            set => FocusedCategory = (TabOverviewCategory)value;
        }

        public ICommand CloseCommand => _closeCommand
           ?? (_closeCommand = new MvxAsyncCommand(TriggerClose));

        /// <summary>
        /// Children are created during Prepare, so they exist before ShowChildViewModelsAsync is
        /// called.
        /// </summary>
        public override void Prepare(ApplianceParameter parameter)
        {
            base.Prepare(parameter);

            _appliance = parameter.Appliance;

            Title = _appliance.Name.ToString();

            CreateChildren();
        }

        private bool HasRootAccess()
        {
            // Missing keys give null, which does not equal Admin, so the result is false.
            return _keyChainService.KeysForDevice(_appliance)?.UserAccessLevel == Models.UserAccessLevel.Admin;
        }

        public Task ShowChildViewModelsAsync()
        {
            var order = ServiceAndMaintenanceCategoriesOrder.ToList();

            // Sorts present categories by their position in the order list, then starts all
            // navigations together. The task completes when each has finished. Without
            // diagnostics, only two navigations run.
            return Task.WhenAll(
                _children.Keys.OrderBy(category => order.IndexOf(category))
                .Select(category =>
                _navigationService.Navigate(GetChild(category))));
        }

        private IMvxViewModel GetChild(TabOverviewCategory category)
        {
            // Returns null for a category with no child. The caller above passes only existing
            // keys.
            _children.TryGetValue(category, out var child);
            return child;
        }

        private IMvxViewModel CreateChild(Type viewModelType)
        {
            var parameter = new ApplianceParameter(_appliance);
            
            // Each child is loaded by the locator with its own ApplianceParameter wrapping the
            // same appliance.
            return _locator.Load(viewModelType, parameter, null, null, null);
        }

        private void CreateChildren()
        {
            var parameter = new ApplianceParameter(_appliance);

            // NOC-395, NOC-323: Do not call ViewModelLocator for TabOverviewModels, which populates the ChildViewModels array.

            // Map categories to view models.
            _children[TabOverviewCategory.ApplianceDetail] = CreateChild(typeof(ApplianceDetailViewModel));
            // The settings child type depends on the appliance and is also used below to decide
            // whether diagnostics is offered.
            var type = OpenApplianceSettingsAsyncCommand.SettingsViewModelTypeForAppliance(_appliance);
            _children[TabOverviewCategory.ApplianceSettings] = CreateChild(type);

            // The diagnostics tab is added only when both conditions hold. Otherwise the
            // dictionary keeps two entries.
            if (type != typeof(ApplianceSettingsHetsbtViewModel) &&  HasRootAccess())
            {
                _children[TabOverviewCategory.BasicDiagnosticData] = CreateChild(typeof(BasicDiagnosticsDataViewModel));
            }
        }

        private Task TriggerClose()
        {
            return _navigationService.PopTo(typeof(ApplianceListViewModel), null, true);
        }

        protected override void Dispose(bool disposing)
        {
            var order = ServiceAndMaintenanceCategoriesOrder.ToList();

            // Dispose of view-bound view models.
            foreach (var viewModel in _children.Values)
            {
                // Each child is disposed before base disposal.
                viewModel.DisposeIfDisposable();
            }

            base.Dispose(disposing);
        }
    }
}
