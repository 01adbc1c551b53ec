/*
 * Passes files, text and emails to the MAUI share and email services. Text sharing and email
 * composing are dispatched to the main thread through the MvvmCross dispatcher, while file sharing
 * calls the share service directly. SendEmailAsync returns a task tied to a completion source that
 * the main-thread work completes, turning unsupported-feature and format errors into
 * MailClientNotFoundException. GetMailToUri builds a mailto string that SendEmailAsync writes to
 * the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.Core;
using Torvitec.BleApp.Core.Services.Sharing.Exceptions;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using MvvmCross.Base;

namespace Torvitec.BleApp.Core.Services.Sharing
{
    public class SharingService : ISharingService
    {
        private readonly IShare _share;
        private readonly IEmail _email;
        private readonly ILogger _logger;

        protected IMvxMainThreadAsyncDispatcher MainThreadDispatcher { get; }

        public SharingService(
            IMvxMainThreadAsyncDispatcher mainThreadDispatcher,
            IShare share,
            IEmail email,
            ILogger logger)
        {
            Guard.NotNull(mainThreadDispatcher, nameof(mainThreadDispatcher));
            Guard.NotNull(share, nameof(share));
            Guard.NotNull(email, nameof(email));
            Guard.NotNull(logger, nameof(logger));

            MainThreadDispatcher = mainThreadDispatcher;
            _share = share;
            _email = email;
            _logger = logger;
        }

        public Task ShareFileAsync(string filepath, string contentType, SharingApp targetApp = SharingApp.User, object param = null)
        {
            return _share.RequestAsync(new ShareFileRequest(new ShareFile(filepath, contentType)));
        }
        
        public Task ShareTextAsync(ShareTextRequest shareTextRequest)
        {
            return MainThreadDispatcher.ExecuteOnMainThreadAsync(async () =>
            {
                await _share.RequestAsync(shareTextRequest).ConfigureAwait(false);
            });
        }

        internal static string GetMailToUri(EmailMessage message)
        {
            return "mailto:?" + string.Join("&", Parameters(message));
        }

        private static IEnumerable<string> Parameters(EmailMessage message)
        {
            // Null or empty recipient lists and blank or whitespace-only subject and body are
            // skipped, so no empty parameter is emitted.
            if (message.To?.Count > 0)
                yield return "to=" + Recipients(message.To);

            if (message.Cc?.Count > 0)
                yield return "cc=" + Recipients(message.Cc);

            if (message.Bcc?.Count > 0)
                yield return "bcc=" + Recipients(message.Bcc);

            if (!string.IsNullOrWhiteSpace(message.Subject))
                yield return "subject=" + Uri.EscapeDataString(message.Subject);

            if (!string.IsNullOrWhiteSpace(message.Body))
                yield return "body=" + Uri.EscapeDataString(message.Body);
        }

        /// <summary>
        /// Escapes each address on its own and joins them with unescaped commas.
        /// </summary>
        private static string Recipients(IEnumerable<string> addresses)
        {
            return string.Join(",", addresses.Select(Uri.EscapeDataString));
        }

        public virtual Task SendEmailAsync(EmailConfiguration configuration, SharingApp targetApp = SharingApp.User)
        {
            // The returned task comes from this completion source, not from the dispatcher call,
            // so success and failure reach the caller only through SetResult and SetException
            // inside the lambda.
            var completion = new Torvitec.Core.Threading.Tasks.TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

            MainThreadDispatcher.ExecuteOnMainThreadAsync(async () =>
            {
                // Gives the FormatException log a value even if building the mailto string throws
                // before assignment.
                var testString = "Teststring is Empty";

                try
                {
                    // Each use of configuration as an EmailMessage runs the implicit conversion
                    // again, so the logging, the parameters and ComposeAsync each get a newly
                    // built message.
                    testString = GetMailToUri(configuration);
                    var recipients = Parameters(configuration);
                    testString = testString + " " + Recipients(recipients);
                    _logger.LogError("Sharing Service: " + testString);
                    // SetResult runs only after ComposeAsync has finished without throwing.
                    await _email.ComposeAsync(configuration).ConfigureAwait(false);
                    completion.SetResult();
                }
                catch (FeatureNotSupportedException ex)
                {
                    _logger.LogError($"MailFeatureNotSupported: {ex.Message} . Stack: {ex.StackTrace}");
                    // Both the unsupported-feature and the format case become a
                    // MailClientNotFoundException without the original as inner exception; the
                    // details remain only in the log.
                    completion.SetException(new MailClientNotFoundException());
                }
                catch (FormatException ex)
                {
                    _logger.LogError($"FormatException: {ex.Message} . Stack: {ex.StackTrace} . Email Message {configuration} . Uristring {testString}");
                    completion.SetException(new MailClientNotFoundException());
                }
                catch (Exception ex)
                {
                    _logger.LogError($"Sharing Service: {ex.Message} . Stack: {ex.StackTrace}");
                    // Any other exception is passed to the caller unchanged.
                    completion.SetException(ex);
                }
            });
            return completion.Task;
        }
    }
}
