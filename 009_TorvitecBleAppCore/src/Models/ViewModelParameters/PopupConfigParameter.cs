/*
 * Configuration for a popup with title, message, submit and cancel captions, and optional submit,
 * cancel and don't-show-again callbacks. The constructor checks the four strings with Guard. As a
 * struct, default(PopupConfigParameter) bypasses the constructor and leaves every property null.
 */
using System;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models.ViewModelParameters
{
    public struct PopupConfigParameter
    {
        public PopupConfigParameter(string title, string message, string submitText, string cancelText, Action submitAction = null, Action cancelAction = null, Action<bool> dontShowPopUpAgain = null)
        {
            Guard.NotEmpty(title, "Popup title can not be empty");
            Guard.NotEmpty(message, "Popup message can not be empty");
            Guard.NotEmpty(submitText, "Caption for Submit Button can not be empty");
            Guard.NotEmpty(cancelText, "Caption for Cancel Button can not be empty");

            Title = title;
            Message = message;
            SubmitText = submitText;
            CancelText = cancelText;
            SubmitAction = submitAction;
            CancelAction = cancelAction;
            // Each of the three callbacks defaults to null, so callers must check before invoking
            // them.
            DontShowPopUpAgain = dontShowPopUpAgain;
        }

        public string Title { get;  }
        public string Message { get;  }
        public string SubmitText { get;  }
        public string CancelText { get;  }
        public Action SubmitAction { get; }
        public Action CancelAction { get; }
        /// <summary>
        /// Receives a bool, taken here as the state of the don't-show-again choice.
        /// </summary>
        public Action<bool> DontShowPopUpAgain { get; }
    }
}
