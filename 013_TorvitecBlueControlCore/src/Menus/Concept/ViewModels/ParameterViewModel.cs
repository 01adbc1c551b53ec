/*
 * Wraps one menu Parameter for display in a list menu. It passes through the parameter's text,
 * value and representation, tracks selection, and asks injected lookups about highlighting and
 * availability. Invoking ItemSelectedCommand raises ItemSelected with the wrapper itself. Model
 * and the lookups are set from outside after construction, and the builders here set Parent,
 * Model, IsSelected and HighlightedLookup.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Torvitec.BlueControl.Core.Menus.Conditions;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Torvitec.BlueControl.Core.Menus.Journaling;
using Torvitec.Core;
using Torvitec.App.Core.BlueConnect.Api.Model;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    public class ParameterViewModel : MvxViewModel, IConditioned
    {
        public event EventHandler<SelectedParameterViewModelEventArgs> ItemSelected;

        public Parameter Model { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public string ValueText => Model.Text;

        public short Value => Model.Value;

        public string Representation => Model.Representation;

        public bool IsFactorySetting => Model.IsFactorySetting;

        /// <summary>
        /// True for any functional type other than None.
        /// </summary>
        public bool RequiresFollowingProcedure => Model.FunctionalType != ParameterFunctionalType.None;

        /// <summary>
        /// Needs HighlightedLookup to be set. The question is asked by numeric value, not by
        /// object.
        /// </summary>
        public bool Highlighted => HighlightedLookup.IsParameterHighlighted(Value);

        public MenuBaseViewModel Parent { get; set; }

        public IMenuAvailabilityLookup AvailabilityLookup { get; set; }

        public IParameterHighlightedLookup HighlightedLookup { get; set; }

        public IMenuIdentifierLookup IdentifierLookup { get; set; }

        private ICommand _itemSelectedCommand;

        public ICommand ItemSelectedCommand => _itemSelectedCommand ?? (_itemSelectedCommand = new MvxCommand(OnItemSelected));

        private void OnItemSelected()
        {
            ItemSelected?.Invoke(this, new SelectedParameterViewModelEventArgs(this));
        }

        /// <summary>
        /// Needs AvailabilityLookup to be set before it is read, which includes calls to ToString.
        /// </summary>
        public bool IsAvailable => AvailabilityLookup.ModelAvailable(Model);

        public void InitializeDependencies(IEnumerable<MenuValue> menuConfigs)
        {

        }

        public bool DependsOn(MenuIndex menuIndex)
        {
            // A missing Model or Condition gives false rather than an exception.
            return Model?.Condition?.DependsOn(menuIndex, IdentifierLookup) == true;
        }

        public override string ToString()
        {
            return $"[{Value}] {ValueText}, available={IsAvailable}, selected={IsSelected}, factory={IsFactorySetting}";
        }
    }

    public class SelectedParameterViewModelEventArgs : EventArgs
    {
        public ParameterViewModel ViewModel { get; }
        /// <summary>
        /// Read through the view model on each access, so it follows later changes to Model.
        /// </summary>
        public short ParameterValue => ViewModel.Model.Value;

        public SelectedParameterViewModelEventArgs(ParameterViewModel viewModel)
        {
            Guard.NotNull(viewModel, nameof(viewModel));
            ViewModel = viewModel;
        }
    }
}
