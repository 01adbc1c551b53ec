using Acr.UserDialogs;
using Torvitec.Core.Input;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross;
using SAL.BlueConnect.API.Devices.Info;

namespace Torvitec.BleApp.Core.Shared
{
    /// <summary>
    /// Shared confirmation dialogs. They are resolved from the IoC container, so MvvmCross must be
    /// set up before the first call.
    /// </summary>
    public static class SharedUserDialogs
    {
        /// <summary>
        /// creates a dialog if the user wants to cancel the actually running teach in operation
        /// </summary>
        /// <param name="viewModel">view model that is responsibile for and contains the teaching behaviour to be cancelled</param>
        public static void ConfimCancellationUserDialog(TeachingViewModel viewModel)
        {
            string message = string.Empty;
            // Weltario and RollmaticTorvitec have their own wording. Every other product type falls
            // back to the residential question.
            if (viewModel.ProductType == Product.WELTARIO_BLE)
            {
                message = Strings.TeachingCancelConfirmQuestionWeltario;
            }
            else if (viewModel.ProductType == Product.ROLLMATIC_2)
            {
                message = Strings.TeachingCancelConfirmQuestionRollmaticTorvitec;
            }
            else
            {
                message = Strings.TeachingCancelConfirmQuestionResidential;
            }

            var userDialogs = Mvx.IoCProvider.Resolve<IUserDialogs>();
            userDialogs.Confirm(new ConfirmConfig
            {
                Title = Strings.ViewTeaching,
                Message = message,
                OkText = Strings.TeachingCancelConfirmYes,
                CancelText = Strings.TeachingCancelConfirmNo,
                OnAction = (confirmed) =>
                {
                    // Declining or dismissing the dialog does nothing, so the teach-in keeps
                    // running.
                    if (confirmed)
                    {
                        viewModel.CancelCommand.Dispatch();
                    }
                }
            });
        }
    }
}
