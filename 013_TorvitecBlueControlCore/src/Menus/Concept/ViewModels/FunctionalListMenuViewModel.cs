/*
 * Shows a menu as a list of parameters where picking one marks its value on the working context
 * instead of setting it, then moves on to the next menu. Prepare must run after MenuParameters is
 * filled, because that is when each parameter's ItemSelected is routed to this view model. Once
 * the context is initialized, each parameter gets the context's availability lookup. The menu
 * counts as available only when the base check passes and at least one parameter is available. A
 * parameter is highlighted only while the whole menu is highlighted and that exact index and value
 * pair is pending in the lifecycle.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.Core.Linq;
using MvvmCross.Localization;
using MvvmCross.ViewModels;
using Torvitec.Core;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.BlueControl.Core.Menus.Journaling;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    public class FunctionalListMenuViewModel : MenuBaseViewModel, IParameterHighlightedLookup
    {
        private readonly IUserDialogs _userDialogs;
        public MvxObservableCollection<ParameterViewModel> MenuParameters { get; } = new MvxObservableCollection<ParameterViewModel>();

        public FunctionalListMenuViewModel(
            IMvxLanguageBinder languageBinder,
            IAuthorizationService authorizationService,
            IUserDialogs userDialogs)
            : base(languageBinder, authorizationService)
        {
            Guard.NotNull(userDialogs, nameof(userDialogs));

            _userDialogs = userDialogs;

            // Any add, remove or reset of the list re-raises AvailableParameters so bound views
            // re-read the filtered copy.
            MenuParameters.CollectionChanged += OnMenuParametersChanged;
        }

        public override void Prepare()
        {
            base.Prepare();

            RegisterParameterSelection();
        }

        protected override void OnContextInitialized(IMenuWorkingContext context)
        {
            IMenuAvailabilityLookup availabilityLookup = context.AvailabilityLookup;
            MenuParameters.Each(p => p.AvailabilityLookup = availabilityLookup);

            base.OnContextInitialized(context);
        }

        private void RegisterParameterSelection()
        {
            foreach (var o in MenuParameters)
            {
                // Removing before adding leaves one subscription per parameter even when Prepare
                // runs more than once.
                o.ItemSelected -= OnItemSelected;
                o.ItemSelected += OnItemSelected;
            }
        }

        private async void OnItemSelected(object sender, SelectedParameterViewModelEventArgs eventArgs)
        {
            // Only the MenuChangeResult whose value is zero shows the marked-for-transmission
            // alert before navigating; any other result navigates straight on.
            if (0 == SetMenuValue(eventArgs.ParameterValue))
            {
                await _userDialogs.AlertAsync(Strings.LanguageBinder.GetText("menu_manual_control_marked_for_transmission", MenuNumber), Name)
                                  .ConfigureAwait(false);
            }

            await NavigateNext().ConfigureAwait(false);
        }

        public override bool IsAvailable => base.IsAvailable && MenuParameters.Any(p => p.IsAvailable);

        public IList<ParameterViewModel> AvailableParameters => MenuParameters.Where(p => p.IsAvailable).ToList();
        /// <summary>
        /// An empty label makes the base HasDisplayableValue false, so IsEditable is false for this
        /// menu.
        /// </summary>
        public override string CurrentValueLabel => string.Empty;

        protected override MenuHeaderViewModel CreateHeaderViewModel()
        {
            // Unlike the base header, this one also carries the reset-data caption.
            return new MenuHeaderViewModel(Model.Text, Strings.ResetDataCaption, Model.Number);
        }

        public bool IsParameterHighlighted(short value)
        {
            return Highlighted && Context.Lifecycle.IsPending(new MenuValue(MenuIndex, value));
        }

        protected override MenuChangeResult SetMenuValue(short value, ValueOrigin reason = ValueOrigin.UserInitiated)
        {
            // Values are marked through Context.MarkMenuValue rather than written with the base
            // Context.SetMenuValue.
            return Context.MarkMenuValue(MenuIndex, value, reason);
        }

        private void OnMenuParametersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(AvailableParameters));
        }
    }
}
