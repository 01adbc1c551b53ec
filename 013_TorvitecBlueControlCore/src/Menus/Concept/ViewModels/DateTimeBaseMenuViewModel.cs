/*
 * Base for date and time menu view models that read their value from a timestamp mediator. Setting
 * DateValue turns the value into timestamp components, which subclasses choose, and writes them to
 * the mediator as user initiated. The mediator's Changed event raises the label, value and
 * highlight changes. A change of the menu's own value reloads the mediator from the lifecycle.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    using App.Core.BlueConnect.Api.Model;
    using Authorization;
    using Menus.Data;
    using Menus.Timing;
    using MvvmCross.Localization;
    using MvvmCross.WeakSubscription;
    using System;
    using System.Collections.Generic;

    public abstract class DateTimeBaseMenuViewModel<TModel> : MenuBaseViewModel<TModel>, IHasTimestampMediator where TModel : DateTimeMenu
    {
        private ITimestampMediator _timestampMediator;
        private IDisposable _timestampMediatorChangedSubscription;

        protected abstract string PresentableDateTimeFormat { get; }

        public override string CurrentValueLabel => DateValue.ToString(PresentableDateTimeFormat, null);

        public DateTimeOffset DateValue
        {
            get
            {
                // Reads the mediator directly, so reading DateValue before a mediator is assigned
                // throws NullReferenceException.
                return TimestampMediator.Timestamp;
            }
            set
            {
                // The change notifications are raised even when no mediator is set and nothing was
                // applied.
                ApplyTimestampToMediator(value);

                RaisePropertyChanged(() => CurrentValueLabel);
                RaisePropertyChanged(() => DateValue);
            }
        }

        protected DateTimeBaseMenuViewModel(IMvxLanguageBinder languageBinder, IAuthorizationService authorizationService) : base(languageBinder, authorizationService)
        {
        }

        protected virtual void ApplyTimestampToMediator(DateTimeOffset value)
        {
            var components = TimestampComponentsToApply(value);
            // With no mediator the components are computed and dropped.
            TimestampMediator?.SetComponentValues(components, ValueOrigin.UserInitiated);
        }

        protected override void HandleOwnValueChanged(in MenuValue value)
        {
            // The mediator rebuilds its timestamp from the lifecycle, which then raises Changed
            // and refreshes the bindings.
            TimestampMediator?.ReloadFromLifecycle(Model);
        }

        protected virtual IEnumerable<TimestampComponent> TimestampComponentsToApply(DateTimeOffset value)
        {
            // Yields nothing by default, so a subclass that does not override this writes no
            // components.
            yield break;
        }

        public ITimestampMediator TimestampMediator
        {
            get => _timestampMediator;
            set
            {
                // The old subscription is dropped first so a replaced mediator no longer drives
                // this view model.
                _timestampMediatorChangedSubscription?.Dispose();
                if (value != null)
                {
                    _timestampMediatorChangedSubscription =
                        value.WeakSubscribe("Changed", OnTimestampChanged);
                }

                _timestampMediator = value;

                // Every binding is refreshed, because every value shown depends on the mediator.
                this.RaiseAllPropertiesChanged();
            }
        }

        private void OnTimestampChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => CurrentValueLabel);
            RaisePropertyChanged(() => DateValue);
            RaisePropertyChanged(() => Highlighted);
        }
    }
}
