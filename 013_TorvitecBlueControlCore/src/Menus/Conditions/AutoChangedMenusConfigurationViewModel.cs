/*
 * Shows the menus from the current working context for review, with a header built from the review
 * title and caption, a confirm footer and a cancel command. Menus reads its list from the context
 * on every access. It uses a null filter for an AutoChangedMenusContext and the All filter for any
 * other context, and it is raised again whenever an AutoChangedMenusContext reports a new default
 * filter. Confirming applies the context and then disposes and closes the view model; cancelling
 * asks the user first and closes without applying. When the view appears with no menus at all, a
 * toast is shown and the confirm path runs by itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Filters;
using Torvitec.BlueControl.Core.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Core.Menus.Conditions
{
    public class AutoChangedMenusConfigurationViewModel : ReviewMenuConfigurationViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IUserDialogs _userDialogs;

        public AutoChangedMenusConfigurationViewModel(IMvxNavigationService navigationService,
            IUserDialogs userDialogs)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(userDialogs, nameof(userDialogs));

            _navigationService = navigationService;
            _userDialogs = userDialogs;

            Title = Strings.ReviewAutoChangedMenusTitle;
            Caption = Strings.ReviewAutoChangedMenusCaption;

            // Title and Caption are assigned just above because the header takes their values
            // here; the header and footer instances are then reused for the whole life of the view
            // model.
            _headerViewModel = new HeaderViewModel(Title, Caption);
            _footerViewModel = new SingleButtonViewModel
            {
                ButtonText = Strings.CommonConfirm,
                Command = new MvxAsyncCommand(OnConfirmCommand)
            };
        }

        public override IEnumerable<MenuBaseViewModel> Menus
        {
            get
            {
                if (Context is AutoChangedMenusContext autoContext)
                {
                    return autoContext.MenuItemsForFilter(null);
                }
                return Context.MenuItemsForFilter(MenuBaseViewModelFilters.All);
            }
        }

        private readonly HeaderViewModel _headerViewModel;
        public override HeaderViewModel HeaderViewModel => _headerViewModel;
        
        private readonly SingleButtonViewModel _footerViewModel;
        public override SingleButtonViewModel FooterViewModel => _footerViewModel;
        
        private IMvxAsyncCommand _cancelCommand;
        public override IMvxAsyncCommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new MvxAsyncCommand(OnCancelCommand));

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            if (!Menus.Any())
            {
                _userDialogs.Toast(Strings.ReviewAutoChangedMenusCompleteMessage);
                // ViewAppeared is synchronous, so the confirm task is not awaited; its failures
                // are routed through InterceptFailures instead.
                OnConfirmCommand().InterceptFailures();
            }
        }

        protected override void OnContextInitialized(IMenuWorkingContext context)
        {
            base.OnContextInitialized(context);
            if (context is AutoChangedMenusContext autoContext)
            {
                // Menus is raised again only for this context type; with any other context nothing
                // here signals a change to the list.
                autoContext.DefaultFilterChanged += OnDefaultFilterChanged;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Context.Dispose();
        }

        private void OnDefaultFilterChanged(object sender, IFilter<MenuBaseViewModel> e)
        {
            RaisePropertyChanged(() => Menus);
        }

        private async Task OnConfirmCommand()
        {
            // The apply must finish first, because Close disposes the Context.
            await Context.ApplyAsync();
            await Close();
        }

        private async Task OnCancelCommand()
        {
            // Only a Yes answer closes; choosing Cancel leaves the view open and the context
            // unapplied.
            if (await _userDialogs.ConfirmAsync(
                Strings.ReviewAutoChangedMenusCancelMessage,
                null,
                Strings.CommonYes,
                Strings.CommonCancel)
            )
            {
                await Close();
            }
        }

        private async Task Close()
        {
            Dispose();
            await _navigationService.Close(this);
        }
    }
}
