/*
 * Base class for menu view models. It binds a Menu model to a working context and derives
 * availability, edit rights, highlighting, info display and navigation from the two. Values go out
 * through SetMenuValue to the context and come back through NotifyValueChanged. That method routes
 * a change of this menu's own index to HandleOwnValueChanged and a change of an index it depends
 * on to HandleDependentValueChanged, and subclasses override both. Most members read Model and
 * Context directly, so the model must be set and the context initialized before they are used. The
 * generic variant narrows Model to a Menu subtype by casting.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Commissioning;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Conditions;
using Torvitec.Core;
using Torvitec.Core.Linq;
using MvvmCross.Commands;
using MvvmCross.Localization;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Info;
using Torvitec.BlueControl.Core.Menus.Journaling;
using Torvitec.BlueControl.Core.Navigation;
using Torvitec.BlueControl.Core.ViewModels.Headers;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    public abstract class MenuBaseViewModel : BaseContextAwareViewModel<IMenuWorkingContext>, IHeaderSupporting<MenuHeaderViewModel>, IConditioned, IHasMenuInfo
    {
        #region members & properties

        private readonly IAuthorizationService _authorizationService;
        private Menu _model;

        private IMvxAsyncCommand _openDetailViewCommand;
        private IMvxAsyncCommand _openNextViewCommand;

        private MenuHeaderViewModel _headerViewModel;

        private IMvxCommand _showInfoCommand;
        public abstract string CurrentValueLabel { get; }

        /// <summary>
        ///     Safely tries to retrieve the current menu value and stores it in <paramref name="value" />.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if no context has been set yet.</exception>
        protected bool TryGetCurrentValue(out short value)
        {
            // A missing context throws, while a context that has no value at this index returns
            // false with value set to 0.
            if (Context == null)
                throw new InvalidOperationException(
                    $"No context has been set yet when accessing current value for menu {MenuIndex}");

            if (!Context.Snapshot.TryGetMenuValueAtIndex(MenuIndex, out var model))
            {
                value = 0;
                return false;
            }

            value = model.Value;
            return true;
        }

        protected IMvxLanguageBinder LanguageBinder { get; }

        #endregion

        #region construction & destruction

        protected MenuBaseViewModel(IMvxLanguageBinder languageBinder, IAuthorizationService authorizationService)
        {
            Guard.NotNull(languageBinder, nameof(languageBinder));
            Guard.NotNull(authorizationService, nameof(authorizationService));

            LanguageBinder = languageBinder;
            _authorizationService = authorizationService;
        }

        public override void Prepare()
        {
            base.Prepare();

            // The title is set only when a model is present, using the menu number.
            if (Model != null)
                Title = LanguageBinder.GetText("menu_header", MenuNumber);
        }

        /// <summary>
        /// Built on first access and cached, so a later Model change does not rebuild the header.
        /// </summary>
        public MenuHeaderViewModel HeaderViewModel => _headerViewModel ?? (_headerViewModel = CreateHeaderViewModel());

        #endregion

        #region initialization

        public Menu Model
        {
            get => _model;
            set
            {
                // Order matters: the field is set first, then the subclass hook runs, then a fresh
                // info query keyed by the menu number is built; a null model fails at that last
                // step.
                _model = value;
                OnModelSet(value);
                InfoQuery = new MenuInfoQuery(value.Number);
            }
        }

        protected virtual void OnModelSet(Menu model)
        {
        }

        public MenuIndex MenuIndex => Model.Index;
        public MenuNumber MenuNumber => Model.Number;
        public virtual string Name => Model.Text;
        public virtual string CurrentIndex => Strings.CommonUnknownValue;
        public virtual bool IsFactorySetting => false;

        /// <summary>
        /// A null or empty label makes this false, which also makes IsEditable false.
        /// </summary>
        public virtual bool HasDisplayableValue => !CurrentValueLabel.IsNullOrEmpty();
        public virtual bool IsEditable => UserCanOpenMenu && HasDisplayableValue;
        public virtual bool IsAvailable => Context.AvailabilityLookup.ModelAvailable(Model);

        /// <summary>
        /// Requires both availability and the service role in the current authorization context.
        /// </summary>
        public bool UserCanOpenMenu => IsAvailable && IsService;

        #endregion

        #region operation / identification

        public bool IsService => _authorizationService.CurrentContext.IsGranted(Role.Service);

        /// <summary>
        /// Needs a pending change for this index, and never applies inside an initial commissioning
        /// context.
        /// </summary>
        public bool Highlighted => Context.Lifecycle.IsPending(MenuIndex) && SupportsHighlighting;

        private bool SupportsHighlighting => !(Context is InitialCommissioningContext);

        #endregion

        #region info

        /// <summary>
        /// Info is offered only once a query exists, which means only after a model has been set.
        /// </summary>
        public bool HasInfo => InfoQuery != null && InfoPresenter.HasInfoFor(InfoQuery);
        public bool HasInstructions => InfoQuery != null && InfoPresenter.HasInstructionsFor(InfoQuery);
        public string Instructions => InfoPresenter.InstructionsFor(InfoQuery);

        private IMenuInfoPresenter InfoPresenter => Context.InfoPresenter;

        public ICommand ShowInfoCommand => _showInfoCommand ?? (_showInfoCommand = new MvxCommand(DoShowInfo));
        protected MenuInfoQuery InfoQuery { get; set; }

        #endregion

        #region command implementations

        public IMvxAsyncCommand OpenDetailViewCommand =>
            _openDetailViewCommand ??
            (_openDetailViewCommand = new MvxAsyncCommand(() => Context.NavigateDetail(this), () => UserCanOpenMenu));

        public IMvxAsyncCommand OpenNextViewCommand =>
            _openNextViewCommand ?? (_openNextViewCommand = new MvxAsyncCommand(NavigateNext));

        public virtual Task NavigateNext()
        {
            return Context.NavigateNext(this);
        }

        #endregion

        #region method implementations

        public Task UpdateValue(short newValue, ValueOrigin reason)
        {
            // Writes only on a real change: current 4 with new 4 does nothing, while a missing
            // current value or a new value of 5 writes.
            if (!(TryGetCurrentValue(out var oldValue) && oldValue.Equals(newValue)))
                SetMenuValue(newValue, reason);

            return Task.CompletedTask;
        }

        protected virtual MenuChangeResult SetMenuValue(short value, ValueOrigin reason = ValueOrigin.UserInitiated)
        {
            return Context.SetMenuValue(MenuIndex, value, reason);
        }

        protected void DoShowInfo()
        {
            if (InfoQuery != null)
                InfoPresenter.ShowInfoFor(InfoQuery);
        }

        #endregion

        #region notification

        public virtual void InitializeDependencies(IEnumerable<MenuValue> menuConfigs)
        {
            RaisePropertyChanged(() => CurrentValueLabel);
        }

        public virtual void NotifyValueChanged(MenuValue changedValue, IEnumerable<MenuValue> values)
        {
            // A change at this menu's own index is handled only as its own and is never also
            // treated as a dependency.
            if (changedValue.Index == MenuIndex)
            {
                HandleOwnValueChanged(changedValue);
                return;
            }

            if (DependsOn(changedValue.Index))
                HandleDependentValueChanged(changedValue);
        }

        public virtual void NotifyValuePersisted()
        {
            RaisePropertyChanged(() => Highlighted);
        }

        protected virtual void HandleOwnValueChanged(in MenuValue value)
        {
            RaisePropertyChanged(() => Highlighted);
        }

        protected virtual void HandleDependentValueChanged(in MenuValue value)
        {
            RaiseAvailablePropertyChanged();
        }

        protected void RaiseAvailablePropertyChanged()
        {
            RaisePropertyChanged(() => IsAvailable);
            RaisePropertyChanged(() => UserCanOpenMenu);
            RaisePropertyChanged(() => IsEditable);
            RaisePropertyChanged(() => Highlighted);
            // Only raised if the command has already been created.
            _openDetailViewCommand?.RaiseCanExecuteChanged();
        }

        public virtual bool DependsOn(MenuIndex menuIndex)
        {
            // A menu always depends on its own index; beyond that it depends only on what its
            // condition names, resolved through the context's identifier lookup.
            if (Model.Index == menuIndex)
                return true;

            if (Model?.Condition == null)
                return false;

            return Model.Condition.DependsOn(menuIndex, Context.IdentifierLookup);
        }

        #endregion

        public override string ToString()
        {
            // Falls back to a no-value form when the snapshot holds nothing for this menu.
            return TryGetCurrentValue(out var value)
                      ? $"{GetType().Name} {MenuNumber} ({Name}) = {value}"
                      : $"{GetType().Name} {MenuNumber} ({Name}) without value";
        }

        protected virtual MenuHeaderViewModel CreateHeaderViewModel()
        {
            // The base header has no caption, only the menu text and number.
            return new MenuHeaderViewModel(Model.Text, Model.Number);
        }
    }

    public abstract class MenuBaseViewModel<TModel> : MenuBaseViewModel
        where TModel : Menu
    {
        public new TModel Model
        {
            // The cast throws if the stored model is not a TModel.
            get => (TModel) base.Model;
            set => base.Model = value;
        }

        /// <summary>
        /// Sealed, so subclasses override the typed overload, which receives the model already
        /// cast.
        /// </summary>
        protected sealed override void OnModelSet(Menu model)
        {
            OnModelSet((TModel) model);
        }

        protected virtual void OnModelSet(TModel model)
        {
        }

        protected MenuBaseViewModel(IMvxLanguageBinder languageBinder, IAuthorizationService authorizationService) : base(
            languageBinder,
            authorizationService)
        {
        }
    }
}
