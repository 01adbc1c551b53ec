using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// A dialog with a title, a message, a submit and a cancel button and a "don't show again"
    /// check box, all taken from the parameter. Either button closes it, hands the check box state
    /// to the parameter's DontShowPopUpAgain and then runs the button's action.
    /// </summary>
    public class PopUpViewModel : MvxViewModel<PopupConfigParameter>, IHasCancelCommand
    {
        private readonly IMvxExtendedNavigationService _navigationService;
        private PopupConfigParameter _parameter;
        private bool _showPopup;

        public PopUpViewModel(IMvxExtendedNavigationService navigationService)
        {
            Guard.NotNull(navigationService, nameof(navigationService));

            _navigationService = navigationService;
        }

        public string Title => _parameter.Title;
        public string Message => _parameter.Message;
        public string SubmitText => _parameter.SubmitText;
        public string CancelText => _parameter.CancelText;

        /// <summary>
        /// The state of the "don't show again" check box.
        /// </summary>
        public bool ShowPopup
        {
            get => _showPopup;
            set => SetProperty(ref _showPopup, value);
        }

        public ICommand SubmitCommand => new MvxAsyncCommand(() => CloseAsync(_parameter.SubmitAction));

        public ICommand CancelCommand => new MvxAsyncCommand(() => CloseAsync(_parameter.CancelAction));

        public override void Prepare(PopupConfigParameter parameter)
        {
            _parameter = parameter;
        }

        private async Task CloseAsync(Action action)
        {
            await _navigationService.Close(this).ConfigureAwait(false);
            _parameter.DontShowPopUpAgain?.Invoke(ShowPopup);
            action?.Invoke();
        }
    }
}
