namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    using Contexts;
    using App.Core.Input;
    using Torvitec.Core;
    using Menus.Conditions;
    using MvvmCross.IoC;
    using System;
    using System.Threading.Tasks;
    using MvvmCross.WeakSubscription;

    /// <summary>
    /// Remembers the most recent change of dependent menus reported by the context, so the user can
    /// later be taken to handle them.
    /// </summary>
    public class AutoChangedMenusObserver : IDisposable
    {
        private readonly IMenuWorkingContext _context;
        private readonly IMvxIoCProvider _ioCProvider;

        private IDisposable _subscription;

        private MenuValuesChangedEventArgs _changedMenus;

        public AutoChangedMenusObserver(IMvxIoCProvider ioCProvider, IMenuWorkingContext context)
        {
            Guard.NotNull(ioCProvider, nameof(ioCProvider));
            Guard.NotNull(context, nameof(context));

            _ioCProvider = ioCProvider;
            _context = context;

            // A weak subscription keeps the context from holding this observer alive. Dispose ends
            // it early.
            _subscription = context.WeakSubscribe<IMenuWorkingContext, MenuValuesChangedEventArgs>("DependentMenusChanged", ContextOnDependentMenusChanged);
        }

        private void ContextOnDependentMenusChanged(object sender, MenuValuesChangedEventArgs e)
        {
            // Only the latest event is kept; an earlier one that has not been handled is
            // overwritten.
            _changedMenus = e;
        }

        /// <summary>
        /// Does nothing when no change is pending. Otherwise it runs the handling command and then
        /// clears the pending change.
        /// </summary>
        public async Task AskNavigateToAutoChangedMenusConfiguration()
        {
            if (_changedMenus == null)
            {
                return;
            }

            // The child container registers the working context as a singleton, so the command
            // resolves this context rather than a global one.
            var childContainer = _ioCProvider.CreateChildContainer();
            childContainer.RegisterSingleton(_context);

            var factory = new CommandFactory(childContainer);
            await factory
                .Create<HandleAutoChangedMenusCommand>()
                .ExecuteAsync(_changedMenus)
                .ConfigureAwait(false);

            // This is reached only after the command has finished, so if the command throws, the
            // change stays pending for the next call.
            _changedMenus = null;
        }

        public void Dispose()
        {
            _subscription?.Dispose();
            _subscription = null;
        }
    }
}
