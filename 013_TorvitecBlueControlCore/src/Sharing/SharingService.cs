/*
 * Passes files to the platform share sheet and emails to the platform composer, both through
 * Xamarin.Essentials. Email composition is run on the main thread via the MvvmCross dispatcher.
 * Its outcome is relayed through a completion source, so the caller's task tracks the compose call
 * itself rather than the dispatch.
 */
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Sharing.Exceptions;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using TaskCompletionSource = Torvitec.Core.Threading.Tasks.TaskCompletionSource;
using MvvmCross.Base;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace Torvitec.BlueControl.Core.Sharing
{
    public class SharingService : ISharingService
    {
        private readonly IShare _share;
        private readonly IEmail _email;
        protected IMvxMainThreadAsyncDispatcher MainThreadDispatcher { get; }

        public SharingService(IMvxMainThreadAsyncDispatcher mainThreadDispatcher, IShare share, IEmail email)
        {
            Guard.NotNull(mainThreadDispatcher, nameof(mainThreadDispatcher));
            Guard.NotNull(share, nameof(share));
            Guard.NotNull(email, nameof(email));

            MainThreadDispatcher = mainThreadDispatcher;
            _share = share;
            _email = email;
        }

        public virtual Task ShareFileAsync(string filepath, string contentType, SharingApp targetApp = SharingApp.User, object param = default)
        {
            return _share.RequestAsync(new ShareFileRequest(new ShareFile(filepath, contentType)));
        }

        public virtual Task SendEmailAsync(EmailConfiguration configuration, SharingApp targetApp = SharingApp.User)
        {
            // Continuations run asynchronously, so code awaiting the returned task does not resume
            // inline inside the main-thread callback that sets the result.
            var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

            MainThreadDispatcher.ExecuteOnMainThreadAsync(async () =>
            {
                try
                {
                    // The cast uses EmailConfiguration's implicit conversion, so the lists are
                    // copied at this moment.
                    await _email.ComposeAsync((EmailMessage)configuration).ConfigureAwait(false);
                    completion.SetResult();
                }
                catch (FeatureNotSupportedException)
                {
                    // A platform without email support is reported as MailClientNotFoundException;
                    // any other failure is passed to the caller unchanged.
                    completion.SetException(new MailClientNotFoundException());
                }
                catch (System.Exception ex)
                {
                    completion.SetException(ex);
                }
            });
            
            // The task completes only when one of the branches above sets it, not when the
            // dispatcher call returns.
            return completion.Task;
        }
    }
}
