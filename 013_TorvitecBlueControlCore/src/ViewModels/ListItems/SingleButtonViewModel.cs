/*
 * List item with a button's text and the command it runs. Both are settable and notify bound views
 * when replaced.
 */
using System.Windows.Input;

using Torvitec.App.Core.ViewModels;

namespace Torvitec.BlueControl.Core.ViewModels.ListItems
{
    public class SingleButtonViewModel : BaseItemViewModel
    {
        private string _buttonText;
        private ICommand _command;

        public string ButtonText
        {
            get => _buttonText;
            set => SetProperty( ref _buttonText, value );
        }

        public ICommand Command
        {
            get => _command;
            set => SetProperty( ref _command, value );
        }
    }
}
