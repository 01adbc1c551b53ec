using Acr.UserDialogs;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using MvvmCross.Localization;
using System;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Exceptions
{
    /// <summary>
    /// Knows the techniques that are used to display and propagate exceptions to the user, depending on if the app is active or inactive.
    /// </summary>
    public class TaskExceptionDisplay : ITaskExceptionDisplaying
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IAppStateInfoService _appStateInfo;
        private readonly IMvxLanguageBinder _languageBinder;
        private readonly INotificationService _notificationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskExceptionDisplay"/> class.
        /// </summary>
        /// <param name="userDialogs">An object handling user dialogs.</param>
        /// <param name="appStateInfo">Provides information about whether the app is active or inactive.</param>
        /// <param name="languageBinder">Provides the texts of the app.</param>
        /// <param name="notificationService">An objects which handles local notifications.</param>
        public TaskExceptionDisplay(
            IUserDialogs userDialogs,
            IAppStateInfoService appStateInfo,
            IMvxLanguageBinder languageBinder,
            INotificationService notificationService)
        {
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(appStateInfo, nameof(appStateInfo));
            Guard.NotNull(languageBinder, nameof(languageBinder));
            Guard.NotNull(notificationService, nameof(notificationService));

            _userDialogs = userDialogs;
            _appStateInfo = appStateInfo;
            _languageBinder = languageBinder;
            _notificationService = notificationService;
        }

        /// <summary>
        /// Executes an async task and automatically catches any exception, possibly relies to user.
        /// </summary>
        /// <param name="taskGenerator">Task which could cause an exception to be displayed.</param>
        /// <returns>Awaitable task.</returns>
        public async Task HandleExceptionsAsync(Func<Task> taskGenerator)
        {
            Guard.NotNull(taskGenerator, nameof(taskGenerator));

            try
            {
                // Catches exceptions thrown synchronously by Invoke as well as those from awaiting
                // the returned task.
                await taskGenerator.Invoke().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // The generator is passed along so a retry can run the same operation again from
                // the start.
                await DisplayExceptionAsync(e, taskGenerator)
                    .ConfigureAwait(false);
            }
        }

        private Task DisplayExceptionAsync(Exception ex, Func<Task> taskGenerator)
        {
            // In the foreground errors are shown as dialogs; otherwise they become a local
            // notification.
            if (_appStateInfo.IsRunningInForeground)
            {
                return DisplayExceptionInForegroundAsync(ex, taskGenerator);
            }

            return DisplayExceptionInBackgroundAsync(ex);
        }

        private async Task DisplayExceptionInForegroundAsync(Exception ex, Func<Task> taskGenerator)
        {
            // Only exceptions implementing IRetryableIndication with IsRetryable true get a retry
            // prompt; every other exception gets a plain alert with its Message.
            if (!(ex is IRetryableIndication retryableIndication && retryableIndication.IsRetryable))
            {
                await _userDialogs.AlertAsync(ex.Message)
                    .ConfigureAwait(false);
            }
            else
            {
                if (await ConfirmRetryAsync(ex)
                    .ConfigureAwait(false))
                {
                    // The retry goes back through HandleExceptionsAsync, so a repeated retryable
                    // failure prompts again. There is no limit while the user keeps confirming.
                    await HandleExceptionsAsync(taskGenerator)
                        .ConfigureAwait(false);
                }
            }
        }

        private Task DisplayExceptionInBackgroundAsync(Exception ex)
        {
            // No retry is offered in the background. Title is null for exceptions that do not
            // implement ITitled.
            return _notificationService.CreateNotificationForMessage(ex.Message, (ex as ITitled)?.Title, NotificationKind.Error);
        }

        private Task<bool> ConfirmRetryAsync(Exception ex)
        {
            // The button texts come from the language keys "common_retry" and "common_cancel".
            return _userDialogs.ConfirmAsync(new ConfirmConfig
            {
                Title = (ex as ITitled)?.Title,
                Message = ex.Message,
                OkText = _languageBinder.GetText("common_retry"),
                CancelText = _languageBinder.GetText("common_cancel")
            });
        }
    }
}
