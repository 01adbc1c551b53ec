/*
 * Backs a menu that shows only a busy waiting screen, with no value, plus a command to abort.
 * IsBusy is always true and the label is empty. The abort command asks the context to navigate
 * onward in cancel mode. Context is re-exposed as IConnectionAwareContext through an as-cast, so
 * it is null whenever the underlying context does not implement that interface.
 */
using System.Windows.Input;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Navigation;
using MvvmCross.Commands;
using MvvmCross.Localization;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    public class ManualControlViewModel : MenuBaseViewModel, IManualControlMenu
    {
        private ICommand _abortLearningTripCommand;
        private string _waitingText;

        public ManualControlViewModel(IMvxLanguageBinder languageBinder, IAuthorizationService authorizationService)
            : base(languageBinder, authorizationService)
        {
            WaitingText = Strings.MenuManualControlWaiting;
        }

        public override string CurrentValueLabel => string.Empty;

        public override bool IsFactorySetting => false;

        public string WaitingText
        {
            get => _waitingText;
            private set => SetProperty(ref _waitingText, value);
        }

        public bool IsBusy => true;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand AbortCommand => _abortLearningTripCommand ?? (_abortLearningTripCommand = new MvxCommand(TriggerAbortLearningTrip));

        public new IConnectionAwareContext Context => base.Context as IConnectionAwareContext;

        private void TriggerAbortLearningTrip()
        {
            Context.NavigateNext(this, NavigationMode.Cancel);
        }
    }
}
