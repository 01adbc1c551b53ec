/*
 * Receives .bluecontrol template files opened from other apps and hands their contents to the view
 * model for import. The intent filter matches VIEW intents with the listed MIME types whose path
 * ends in .bluecontrol. Intents from a fresh launch (OnCreate) and from a relaunch while the
 * activity is on top (OnNewIntent) both go to HandleIncomingIntent. That method opens the data URI
 * as a stream and dispatches it to ImportTemplate. Failures are only logged.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.BlueControl.Android.ViewModels;
using Torvitec.Core.Input;
using Torvitec.Core.Linq;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BlueControl.Android.Activities
{
    /// <summary>
    /// With SingleTop, opening another file while this activity is on top reuses the instance, and
    /// the intent arrives in OnNewIntent instead of creating a new activity.
    /// </summary>
    [Activity(Theme = "@style/SplashTheme", LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault },
        DataMimeTypes = new[] { "text/xml", "application/xml", "text/text", "application/octet-stream" },
        DataHost = "*",
        DataPathPatterns = new[] { ".*\\.bluecontrol" }
    )]
    [Register("com.example.customers.torvitec.bluecontrol.TemplateImportLoadingActivity")]
    [MvxActivityPresentation]
    public class TemplateImportLoadingActivity : BindingActivity<TemplateImportLoadingViewModel>
    {
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            HandleIncomingIntent(intent);
        }

        protected override void OnCreate(Bundle bundle)
        {
            // This is set ahead of base.OnCreate so the value is already in place while the base
            // activity's creation runs.
            HasToolbar = false;

            base.OnCreate(bundle);

            HandleIncomingIntent(Intent);
        }

        private void HandleIncomingIntent(Intent intent)
        {
            // Intents without a MIME type or a data URI, such as a plain launch, are ignored and
            // the loading screen stays as it is.
            if (intent == null || intent.Type.IsNullOrEmpty() || intent.Data == null)
            {
                return;
            }

            HandleTemplateXmlIfPresent(intent.Data);
        }

        private void HandleTemplateXmlIfPresent(global::Android.Net.Uri dataUri)
        {
            try
            {
                // The using block disposes the stream as soon as Dispatch returns, so any reading
                // of the content has to happen during that call.
                using (var contentStream = ContentResolver.OpenInputStream(dataUri))
                {
                    ViewModel.ImportTemplate.Dispatch(contentStream);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from opening or importing ends up here. The logger is resolved
                // from the IoC container only on failure, and only the exception message is
                // logged, without the stack trace.
                var logger = MvxSingleton<IMvxIoCProvider>.Instance.Resolve<IMvxLogProvider>().GetLogFor(this);
                logger.Error($"Failed decoding template file from intent: {ex.Message}");
            }
        }

        protected override int ContentLayout => Resource.Layout.TemplateImportLoadingView;
    }
}
