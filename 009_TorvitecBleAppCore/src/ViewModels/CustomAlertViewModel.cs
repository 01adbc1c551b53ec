/*
 * Shows a simple alert whose title, message and cancel text come from the parameter given to
 * Prepare. Cancelling closes the view, and only after that runs the parameter's optional cancel
 * action.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.ViewModels.MvvmCross;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.Core;
using MvvmCross.Commands;
using Plugin.InAppBilling;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class CustomAlertViewModel : MvxViewModel<CustomAlertConfigParamter, bool>, IHasCancelCommand
    {
        private readonly IMvxExtendedNavigationService _navigationService;
        private string _title;
        private string _message;
        private string _cancelText;
        private Action _cancelAction;

        public CustomAlertViewModel(IMvxExtendedNavigationService navigationService)
        {
            Guard.NotNull(navigationService, nameof(navigationService));

            _navigationService = navigationService;
        }
        
        /// <summary>
        /// A new command is created on every read of this property.
        /// </summary>
        public ICommand CancelCommand =>
            new MvxAsyncCommand(async () =>
            {
                await _navigationService.Close(this).ConfigureAwait(false);
                // The action runs only after Close has completed; a null action is skipped.
                _cancelAction?.Invoke();
            });

        public string Title => _title;
        public string CancelText => _cancelText;
        public string Message => _message;

        /// <summary>
        /// The parameter is used without a null check, so Prepare must receive a non-null
        /// configuration before the text properties are read.
        /// </summary>
        public override void Prepare(CustomAlertConfigParamter parameter)
        {
            _title = parameter.Title;
            _message = parameter.Message;
            _cancelText = parameter.CancelText;
            _cancelAction = parameter.CancelAction;
        }
    }
}
