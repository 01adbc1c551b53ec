/*
 * List item for a title with two buttons, each with its own text and command. Every property is
 * settable and goes through SetProperty, so bound views are notified when a value changes. Nothing
 * is required at construction, so each value stays null until it is assigned.
 */
using System.Windows.Input;

using Torvitec.App.Core.ViewModels;

namespace Torvitec.BlueControl.Core.ViewModels.ListItems
{
    public class TwoButtonsViewModel : BaseItemViewModel
    {
        private string _title;
        private string _firstButtonText;
        private ICommand _firstCommand;
        private string _secondButtonText;
        private ICommand _secondCommand;

        public string Title
        {
            get => _title;
            set => SetProperty( ref _title, value );
        }

        public string FirstButtonText
        {
            get => _firstButtonText;
            set => SetProperty( ref _firstButtonText, value );
        }

        public ICommand FirstCommand
        {
            get => _firstCommand;
            set => SetProperty( ref _firstCommand, value );
        }

        public string SecondButtonText
        {
            get => _secondButtonText;
            set => SetProperty( ref _secondButtonText, value );
        }

        public ICommand SecondCommand
        {
            get => _secondCommand;
            set => SetProperty( ref _secondCommand, value );
        }
    }
}
