/*
 * Shows the menus picked by the setup overview filter, sorted by menu number, as the last review
 * step of initial setup. The footer button applies the working context's changes. Cancel asks for
 * confirmation and then pops back to the commissioning kind selection. An observer of
 * automatically changed menus is created when the context is initialized, prompted each time the
 * view appears, and disposed with the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BlueControl.Core.Commissioning;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Filters;
using Torvitec.BlueControl.Core.Menus.Conditions;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    public class OverviewInitialMenuSettingsViewModel : ReviewMenuConfigurationViewModel
    {
        private readonly IMvxIoCProvider _ioCProvider;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxNavigationService _navigationService;
        private readonly IFilter<MenuBaseViewModel> _shownMenus;

        /// <summary>
        /// Null until OnContextInitialized runs and again after Dispose, so calls on it use
        /// null-conditional access.
        /// </summary>
        private AutoChangedMenusObserver _changedMenusObserver;
        
        private IMvxAsyncCommand _cancelCommand;

        public OverviewInitialMenuSettingsViewModel(IMvxIoCProvider ioCProvider, IMvxNavigationService navigationService, IUserDialogs userDialogs)
        {
            Guard.NotNull(ioCProvider, nameof(ioCProvider));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(userDialogs, nameof(userDialogs));

            Title = Strings.InitialMenuSettingsOverviewTitle;
            Caption = Strings.InitialMenuSettingsOverviewCaption;

            _ioCProvider = ioCProvider;
            _userDialogs = userDialogs;
            _navigationService = navigationService;
            _shownMenus = MenuBaseViewModelFilters.SetupOverview;

            HeaderViewModel = new HeaderViewModel(
                Title,
                Caption);
            FooterViewModel = new SingleButtonViewModel
            {
                ButtonText = Localization.Strings.TransmitToControl,
                Command = new MvxAsyncCommand(TriggerTransmit)
            };
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Synchronous resolution performed in dedicated asynchronous step to prevent 
            // our last asynchronous user dialog from colliding with the theoretically needed
            // user dialogs of the observer. If these trigger simultaneously, one fails exception.
            _changedMenusObserver?.AskNavigateToAutoChangedMenusConfiguration().InterceptFailures();
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public override IMvxAsyncCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new MvxAsyncCommand(CancelCommissioning));

        /// <summary>
        /// Evaluated on every access, so it always reflects the context's current menus.
        /// </summary>
        public override IEnumerable<MenuBaseViewModel> Menus => Context.MenuItemsForFilter(_shownMenus).OrderBy(m => m.MenuNumber);

        public override HeaderViewModel HeaderViewModel { get; }

        public override SingleButtonViewModel FooterViewModel { get; }

        protected override void OnContextInitialized(IMenuWorkingContext context)
        {
            // The observer is bound to the context passed in here.
            _changedMenusObserver = new AutoChangedMenusObserver(_ioCProvider, context);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _changedMenusObserver?.Dispose();
            // Clearing the field turns a later ViewAppeared call into a no-op for the observer.
            _changedMenusObserver = null;
        }

        private async Task TriggerTransmit()
        {
            // ConfigureAwait(true) resumes on the captured synchronization context after applying.
            await Context.ApplyAsync().ConfigureAwait(true);
        }

        private async Task CancelCommissioning()
        {
            var shouldCancel = await _userDialogs.ConfirmAsync(Localization.Strings.InitialMenuSettingsOverviewCancelMessage,
                okText: Localization.Strings.CommonYes, cancelText: Localization.Strings.CommonNo).ConfigureAwait(false);
            // Declining the dialog leaves the view as it is.
            if (shouldCancel)
            {
                await _navigationService.PopTo(typeof(SelectKindOfCommissioningViewModel), this, true).ConfigureAwait(false);
            }
        }
    }
}
