/*
 * Handles a report of automatically changed menus by telling the user about it and opening a
 * review screen. When the event args hold changes, the command waits for the user to confirm an
 * alert. It then asks the context factory for an auto-changed-menus context built from the current
 * context's menu items and lifecycle, the changed indexes and the restore point. Finally it
 * navigates to AutoChangedMenusConfigurationViewModel with that context. The current context is
 * also handed to the factory as its last argument.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Navigation;
using Torvitec.App.Core.Commands;
using Torvitec.Core;
using MvvmCross.Navigation;

namespace Torvitec.BlueControl.Core.Menus.Conditions
{
    public class HandleAutoChangedMenusCommand : AsyncCommand<MenuValuesChangedEventArgs>
    {
        /// <summary>
        /// Source context whose menu items and lifecycle seed the review context; it is also passed
        /// to the factory as the final argument.
        /// </summary>
        private readonly IMenuWorkingContext _context;
        private readonly IContextFactory _contextFactory;
        private readonly IMvxNavigationService _navigationService;
        private readonly IUserDialogs _userDialogs;

        public HandleAutoChangedMenusCommand(IMenuWorkingContext context,
                                             IContextFactory contextFactory,
                                             IMvxNavigationService navigationService,
                                             IUserDialogs userDialogs)
        {
            Guard.NotNull(context, nameof(context));
            Guard.NotNull(contextFactory, nameof(contextFactory));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(userDialogs, nameof(userDialogs));

            _context = context;
            _contextFactory = contextFactory;
            _navigationService = navigationService;
            _userDialogs = userDialogs;
        }
        /// <summary>
        /// Steps run strictly in sequence: the review context is created only after the user
        /// dismisses the alert, and navigation starts only after the context exists.
        /// </summary>
        protected override async Task ExecuteAsyncCore(MenuValuesChangedEventArgs parameter)
        {
            // An empty change set ends the command silently, with no alert and no navigation; the
            // parameter itself must not be null, since HasChanges is read from it directly.
            if (!parameter.HasChanges)
            {
                return;
            }

            // Advise the user, that some menus were changed and give him an opportunity to change
            // them
            await _userDialogs.AlertAsync(Strings.ReviewAutoChangedMenusInformMessage,
                                          Strings.ReviewAutoChangedMenusInformTitle,
                                          Strings.CommonOk)
                              .ConfigureAwait(false);

            // Preserve the immutable working context
            var context = _contextFactory.MakeAutoChangedMenusContext(_context.MenuItems,
                                                                      parameter.ChangedMenuIndexes,
                                                                      _context.Lifecycle,
                                                                      parameter.RestorePoint,
                                                                      _context);

            // Navigate to the review view model
            await _navigationService.Navigate<AutoChangedMenusConfigurationViewModel,
                                              IMenuWorkingContext>(context).ConfigureAwait(false);
        }
    }
}
