/*
 * Edits a numeric menu value through a text field. RawStringInput is checked against a digits-only
 * pattern, short parsing and the allowed range of the first satisfied constraint, and
 * NumericalInput is updated only while the text is valid. The stored value is written on
 * NavigateNext, or is reset to the constraint's default when a menu this one depends on changes.
 * The constraint and range text builder exist only after OnContextInitialized, so members that
 * read them need the context first.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Menus.Conditions.Visitors;
using Torvitec.BlueControl.Core.Menus.Formatting;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.ViewModels;
using MvvmCross.Localization;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Torvitec.BlueControl.Core.Menus.Journaling;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    public class NumericMenuViewModel : MenuBaseViewModel<NumericMenu>
    {
        private const NumberStyles ParseNumberStyles = NumberStyles.Integer;
        /// <summary>
        /// Accepts 0 or a digit string with no leading zero, and no sign or spaces: "0" and "120"
        /// match, while "007", "-5", " 5" and "" do not.
        /// </summary>
        private readonly static Regex ValidInput = new Regex(@"^(0|([1-9][0-9]*))$");

        private short _numericalInput;
        private string _rawStringInput;
        private bool _isRawStringInputValid;

        private FirstSatisfiedNumericMenuConstraint _currentConstraint;
        private NumericMenuAllowedRangeStringBuilder _allowedRangeStringBuilder;

        private bool _hasPendingChange;

        public NumericMenuViewModel(IMvxLanguageBinder languageBinder, IAuthorizationService authorizationService)
            : base(languageBinder, authorizationService)
        {
        }

        /// <summary>
        /// Shows the typed value, and switches to the stored value once the context's lifecycle
        /// reports this menu as not pending. If there is no context or lifecycle, the
        /// null-conditional chain is not false, so the typed value is kept.
        /// </summary>
        public override string CurrentValueLabel
        {
            get
            {
                short v = NumericalInput;
                if (Context?.Lifecycle?.IsPending(MenuIndex) == false)
                {
                    TryGetCurrentValue(out v);
                }
                return v.ToString(System.Globalization.CultureInfo.CurrentCulture);
            }
        }

        public override bool IsFactorySetting
        {
            // Compares the typed input, not the stored value, with the default of the currently
            // satisfied constraint.
            get => _numericalInput == _currentConstraint.Constraint.DefaultValue;
        }

        public short NumericalInput
        {
            get { return _numericalInput; }
            set
            {
                // Dependent labels are raised only when the value actually changed.
                if (SetProperty(ref _numericalInput, value))
                {
                    RaisePropertyChanged(() => CurrentValueLabel);
                    RaisePropertyChanged(() => IsFactorySetting);
                }
            }
        }

        public bool IsRawStringInputValid
        {
            get { return _isRawStringInputValid; }
            private set
            {
                SetProperty(ref _isRawStringInputValid, value);
                // Always raised, because HasInvalidInputText also depends on RawStringInput, which
                // the caller has just set.
                RaisePropertyChanged(() => HasInvalidInputText);
            }
        }

        public string RawStringInput
        {
            get { return _rawStringInput; }
            set
            {
                SetProperty(ref _rawStringInput, value);
                // Invalid text leaves NumericalInput at its last valid value. For example, after
                // "12" then "12a", NumericalInput stays 12 and HasInvalidInputText turns true.
                IsRawStringInputValid = CheckIsInputValid(value, out short parsedValue);
                if (IsRawStringInputValid)
                {
                    NumericalInput = parsedValue;
                }
            }
        }

        public string InputUnit => _currentConstraint.Constraint.Unit;

        public string PlaceholderText => LanguageBinder.GetText("menu_numeric_range_placeholder", new object[] { _allowedRangeStringBuilder.Instruction });

        public bool HasInvalidInputText => !IsRawStringInputValid && !string.IsNullOrEmpty(RawStringInput);

        public string InvalidInputText => LanguageBinder.GetText("menu_numeric_range_violation", new object[] { _allowedRangeStringBuilder.Instruction });

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // Resyncs the text field from the stored value each time the view appears, dropping
            // unsaved text.
            InitializeRawStringInput();
        }

        public override async Task NavigateNext()
        {
            // Invalid text is not written, but navigation still goes ahead.
            if (IsRawStringInputValid)
            {
                SetMenuValue(NumericalInput, ValueOrigin.UserInitiated);
            }

            await base.NavigateNext().ConfigureAwait(false);
        }

        protected override void OnContextInitialized(IMenuWorkingContext context)
        {
            base.OnContextInitialized(context);

            // The first satisfied constraint depends on the lifecycle, so it can only be chosen
            // once a context exists.
            _currentConstraint = new FirstSatisfiedNumericMenuConstraint(Model, Context.Lifecycle);
            _allowedRangeStringBuilder = new NumericMenuAllowedRangeStringBuilder(_currentConstraint);
        }

        private bool CheckIsInputValid(string input, out short value)
        {
            value = 0;
            // All three stages must pass. For example, "40000" matches the pattern but overflows
            // short, and "50" parses but fails if the range is 0 to 30. Value is 0 whenever
            // parsing fails.
            return ValidInput.IsMatch(input)
                && short.TryParse(input, ParseNumberStyles, System.Globalization.CultureInfo.CurrentCulture, out value)
                && _currentConstraint.Constraint.AllowedRange.Contains(value);
        }

        public override bool DependsOn(MenuIndex menuIndex)
        {
            if (base.DependsOn(menuIndex))
            {
                return true;
            }

            // This menu also depends on every menu referenced by a constraint condition, since
            // those decide which constraint is satisfied. Constraints without a condition are
            // skipped.
            return Model.Constraints.Any(constraint => constraint.Condition != null && constraint.Condition.DependsOn(menuIndex, Context.IdentifierLookup));
        }

        protected override void HandleOwnValueChanged(in MenuValue value)
        {
            base.HandleOwnValueChanged(value);
            // Rebuilds the text from the new stored value, so the field reflects changes made
            // elsewhere.
            InitializeRawStringInput(value.Value);
        }

        protected override void HandleDependentValueChanged(in MenuValue value)
        {
            base.HandleDependentValueChanged(value);

            TryGetCurrentValue(out var currentValue);
            // A changed dependency can make a different constraint the first satisfied one, so the
            // choice is made again.
            _currentConstraint = new FirstSatisfiedNumericMenuConstraint(Model, Context.Lifecycle);

            // Raised before the availability check, so bindings update even when the method
            // returns early.
            RaiseAvailablePropertyChanged();

            NumericMenuConstraint constraint = _currentConstraint.Constraint;
            if (!IsAvailable)
            {
                return;
            }
            // The value is reset to the new constraint's default and stored, and the input is
            // marked valid. The text field itself is not rewritten here.
            short valueUpdate = constraint.DefaultValue;

            SetMenuValue(valueUpdate, ValueOrigin.UserInitiated);
            NumericalInput = valueUpdate;
            IsRawStringInputValid = true;
        }

        public override void InitializeDependencies(IEnumerable<MenuValue> menuConfigs)
        {
            base.InitializeDependencies(menuConfigs);
            InitializeRawStringInput();
        }

        private void InitializeRawStringInput()
        {
            if (TryGetCurrentValue(out var currentValue))
            {
                InitializeRawStringInput(currentValue);
            }
        }

        private void InitializeRawStringInput(short value)
        {
            NumericalInput = value;
            // NumericalInput is set first so the label can fall back to it. Assigning the label
            // then runs the RawStringInput setter, which validates it again.
            RawStringInput = CurrentValueLabel;
        }

        protected override MenuChangeResult SetMenuValue(short value, ValueOrigin reason)
        {
            var result = base.SetMenuValue(value, reason);
            // The label may read the stored value, so it is raised after every write.
            RaisePropertyChanged(() => CurrentValueLabel);
            return result;
        }
    }
}
