/*
 * Shows a menu whose value is chosen from a list of parameters, and keeps each parameter's
 * IsSelected flag in step with the menu's value. A user pick travels from a parameter's
 * ItemSelected event through ApplySelection, which updates the flags, raises availability changes
 * and writes the value before navigation starts. Changes coming from the context return through
 * HandleOwnValueChanged, which only resyncs the flags. Changes to menus that this menu or any of
 * its parameters depend on trigger ReevaluateSelection, which falls back to another available item
 * when the selected one is gone. Prepare must run after MenuParameters is populated so the
 * selection handlers are attached.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.Core.Linq;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Localization;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Torvitec.Core;
using Torvitec.BlueControl.Core.Menus.Journaling;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    public class ListMenuViewModel : MenuBaseViewModel, IParameterHighlightedLookup
    {
        #region properties & members

        public MvxObservableCollection<ParameterViewModel> MenuParameters { get; } = new MvxObservableCollection<ParameterViewModel>();

        #endregion

        #region construction & destruction

        public ListMenuViewModel(IMvxLanguageBinder languageBinder, IAuthorizationService authorizationService)
            : base(languageBinder, authorizationService)
        {
            MenuParameters.CollectionChanged += OnMenuParametersChanged;
        }

        public override void Prepare()
        {
            base.Prepare();

            RegisterParameterSelection();
        }

        /// <summary>
        /// Falls back to the no-value text when no parameter is selected.
        /// </summary>
        public override string CurrentValueLabel => SelectedItem?.ValueText ?? Strings.MenuNoValue;
        /// <summary>
        /// With nothing selected SelectedIndex is 0, so this reads the first parameter; ElementAt
        /// throws on an empty list.
        /// </summary>
        public override string CurrentIndex => MenuParameters.ElementAt(SelectedIndex).Representation;

        public int SelectedIndex
        {
            get
            {
                // Returns 0 both when nothing is selected and when the first parameter is the
                // selected one.
                if (SelectedItem == null)
                    return 0;

                return MenuParameters.IndexOf(SelectedItem);
            }
        }

        public IList<ParameterViewModel> AvailableParameters => MenuParameters.Where(p => p.IsAvailable).ToList();

        public override bool IsFactorySetting => SelectedItem?.IsFactorySetting ?? false;

        /// <summary>
        /// First parameter with IsSelected set, or null when none is.
        /// </summary>
        ParameterViewModel SelectedItem => MenuParameters.FirstOrDefault(param => param.IsSelected);


        protected override void OnContextInitialized(IMenuWorkingContext context)
        {
            IMenuIdentifierLookup identifierLookup = context.IdentifierLookup;
            // Both lookups are assigned to every parameter before the base hook runs.
            MenuParameters.Each(p => p.IdentifierLookup = identifierLookup);
            IMenuAvailabilityLookup availabilityLookup = context.AvailabilityLookup;
            MenuParameters.Each(p => p.AvailabilityLookup = availabilityLookup);

            base.OnContextInitialized(context);
        }

        protected override MenuChangeResult SetMenuValue(short value, ValueOrigin reason = ValueOrigin.UserInitiated)
        {
            // Writes through the base first, then resyncs flags; setting 3 flags only the
            // available parameters whose Value is 3.
            MenuChangeResult result = base.SetMenuValue(value, reason);
            UpdateItemSelection(value);

            return result;
        }

        #endregion

        #region selection

        private void RegisterParameterSelection()
        {
            foreach (var o in MenuParameters)
            {
                // Removing first keeps exactly one subscription per parameter across repeated
                // Prepare calls.
                o.ItemSelected -= OnItemSelected;
                o.ItemSelected += OnItemSelected;
            }
        }

        private void OnItemSelected(object sender, SelectedParameterViewModelEventArgs eventArgs)
        {
            ApplySelection(eventArgs.ViewModel);
            // Navigation starts without being awaited, and its task is passed to
            // InterceptFailures.
            NavigateNext().InterceptFailures();
        }

        private void UpdateItemSelection(short newlySelectedValue)
        {
            // A parameter is flagged only if its value matches and it is available, so an
            // unavailable match leaves nothing selected.
            MenuParameters.Each(p => p.IsSelected = p.Value == newlySelectedValue && p.IsAvailable);
            // These four properties all derive from SelectedItem, so each must be re-raised after
            // the flags change.
            RaisePropertyChanged(() => CurrentValueLabel);
            RaisePropertyChanged(() => CurrentIndex);
            RaisePropertyChanged(() => IsFactorySetting);
            RaisePropertyChanged(() => SelectedIndex);
        }

        private void ApplySelection(ParameterViewModel newlySelectedItem, bool persist = true)
        {
            Guard.NotNull(newlySelectedItem, nameof(newlySelectedItem));

            var value = newlySelectedItem.Value;
            // A value that no available parameter carries is ignored, leaving both the flags and
            // the stored value unchanged.
            var matches = MenuParameters.Any(mp => mp.Value == value && mp.IsAvailable);
            if (!matches)
                return;

            UpdateItemSelection(value);
            RaiseAvailablePropertyChanged();
            // With persist false only the flags change; when persisting, the override SetMenuValue
            // runs UpdateItemSelection again after the base write.
            if (persist)
                SetMenuValue(value);
        }

        private bool TryApplySelection(ParameterViewModel item, bool persist = true)
        {
            // Returns false only for null, which lets ReevaluateSelection fall through to its next
            // candidate; a non-null item is reported as applied even if ApplySelection ignored it.
            if (item == null)
                return false;

            ApplySelection(item, persist);
            return true;
        }

        #endregion

        #region value / dependency management

        public override void InitializeDependencies(IEnumerable<MenuValue> menuConfigs)
        {
            base.InitializeDependencies(menuConfigs);
            // Each parameter receives the same configs so it can work out its own dependencies.
            MenuParameters.Each(p => p.InitializeDependencies(menuConfigs));

            // Initially, we _don't_ want to change the menu state unless really required.
            ReevaluateSelection(false);
        }

        protected override void HandleOwnValueChanged(in MenuValue value)
        {
            base.HandleOwnValueChanged(value);

            // The value already came from the context, so only the flags are resynced and nothing
            // is written back.
            UpdateItemSelection(value.Value);
        }

        protected override void HandleDependentValueChanged(in MenuValue value)
        {
            base.HandleDependentValueChanged(value);

            // No longer selectable value, choose another one but don't switch to another menu afterwards!
            ReevaluateSelection();
        }

        public override bool DependsOn(MenuIndex menuIndex)
        {
            bool dependencyOnSelf = base.DependsOn(menuIndex);
            // Dependency exists if the base finds one (own index or condition) or any parameter
            // reports one.
            bool dependencyOnItems = MenuParameters.Any(p => p.DependsOn(menuIndex));
            return dependencyOnSelf || dependencyOnItems;
        }

        /// <summary>
        /// List menus never highlight individual parameters.
        /// </summary>
        public bool IsParameterHighlighted(short value) => false;

        private void OnMenuParametersChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(AvailableParameters));
        }

        private void ReevaluateSelection(bool persist = true)
        {
            // Nothing happens until the snapshot holds a value for this menu.
            if (!TryGetCurrentValue(out short currentValue))
                // Not yet available
                return;

            if (SelectedItem?.IsAvailable ?? false)
                // All is well
                return;

            // Otherwise, try to select an item 
            var availableItems = AvailableParameters;
            // Example: current value 2 whose item is unavailable, with an available factory item
            // 5: step 1 finds nothing, step 2 selects 5 and, when persisting, writes 5.
            if (TryApplySelection(availableItems.FirstOrDefault(p => p.Value == currentValue), persist))
                // 1. Still the same value but available -> done
                return;

            if (TryApplySelection(availableItems.FirstOrDefault(p => p.IsFactorySetting), persist))
                // 2. Factory setting -> done
                return;

            // 3. Any available item
            TryApplySelection(availableItems.FirstOrDefault(), persist);
        }

        #endregion
    }
}
