/*
 * Configuration for an alert with a title, message and cancel caption, plus an optional action run
 * on cancel.
 */
using System;
using Torvitec.Core;
namespace Torvitec.BleApp.Core.Models.ViewModelParameters
{
    public class CustomAlertConfigParamter
    {
        public CustomAlertConfigParamter(string title, string message, string cancelText, Action cancelAction = null)
        {
            Guard.NotEmpty(title, "Popup title can not be empty");
            Guard.NotEmpty(message, "Popup message can not be empty");
            Guard.NotEmpty(cancelText, "Caption for Cancel Button can not be empty");

            Title = title;
            Message = message;
            CancelText = cancelText;
            // cancelAction defaults to null, so CancelAction can be null.
            CancelAction = cancelAction;

        }

        public string Title { get; }
        public string Message { get; }
        public string CancelText { get; }
        public Action CancelAction { get; }
    }
}
