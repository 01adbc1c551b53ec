/*
 * Shows two manual control view models as one menu. It listens to property changes on both
 * children and re-raises its own IsBusy and WaitingText. It forwards aborts to the first child and
 * releases those subscriptions on dispose.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    using Authorization;
    using Torvitec.BlueControl.Core.ViewModels;
    using Torvitec.BlueControl.Core.ViewModels.Headers;
    using Torvitec.Core;
    using Torvitec.Core.Collections.ObjectModel;
    using Torvitec.Core.Input;
    using Torvitec.Core.Linq;
    using Info;
    using Localization;
    using MvvmCross.Commands;
    using MvvmCross.Localization;
    using MvvmCross.ViewModels;
    using MvvmCross.WeakSubscription;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;

    public class CombinedManualControlViewModel : MenuBaseViewModel, IManualControlMenu, ICombinedViewModel<ManualControlViewModel, ManualControlViewModel>
    {
        private ICommand _abortLearningTripCommand;

        private readonly DisposablesCollection _subscriptions = new DisposablesCollection(false);
        private readonly ManualControlViewModel[] _viewModels = new ManualControlViewModel[2];
        
        public CombinedManualControlViewModel(
            IMvxLanguageBinder languageBinder,
            IAuthorizationService authorizationService,
            ManualControlViewModel firstViewModel,
            ManualControlViewModel secondViewModel) : base(languageBinder, authorizationService)

        {
            Guard.NotNull(firstViewModel, nameof(firstViewModel));
            Guard.NotNull(secondViewModel, nameof(secondViewModel));

            _viewModels[0] = firstViewModel;
            _viewModels[1] = secondViewModel;

            // Weak subscriptions, so the children do not keep this view model alive; they are held
            // in the collection until Dispose.
            _viewModels.Each(vm =>
            {
                _subscriptions.Add(vm.WeakSubscribe(OnSubViewModelPropertyChanged));
            });

            // Info is queried for the menu numbers of both children.
            InfoQuery = new MenuInfoQuery(_viewModels.Select(vm => vm.MenuNumber));

            Title = Strings.MenuManualControl;
        }

        public override string CurrentValueLabel => string.Empty;

        public ManualControlViewModel FirstViewModel => _viewModels[0];
        public ManualControlViewModel SecondViewModel => _viewModels[1];

        IMvxViewModel ICombinedViewModel.FirstViewModel => FirstViewModel;
        IMvxViewModel ICombinedViewModel.SecondViewModel => SecondViewModel;

        protected override MenuHeaderViewModel CreateHeaderViewModel()
        {
            return new MenuHeaderViewModel(Strings.MenuManualControl, Name, FirstViewModel.MenuNumber, SecondViewModel.MenuNumber);
        }

        /// <summary>
        /// Always reports busy, whatever the children's state.
        /// </summary>
        public bool IsBusy => true;

        public ICommand AbortCommand
            => _abortLearningTripCommand
                ?? (_abortLearningTripCommand = new MvxCommand(TriggerAbortLearningTrip));

        /// <summary>
        /// Joins the children's names in order, for example "A, B".
        /// </summary>
        public override string Name => string.Join(", ", _viewModels.Select(vm => vm.Name));

        public string WaitingText => FirstViewModel.WaitingText;

        private void TriggerAbortLearningTrip()
        {
            // Only the first child's abort command is dispatched.
            Commands.Dispatch(_viewModels.First().AbortCommand);
        }

        /// <summary>
        /// Any property change on either child re-raises both values, even when they have not
        /// changed.
        /// </summary>
        private void OnSubViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => IsBusy);
            RaisePropertyChanged(() => WaitingText);
        }

        /// <summary>
        /// Base disposal runs first, then the child subscriptions are released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            _subscriptions.Dispose();
        }
    }
}
