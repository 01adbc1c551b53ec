/*
 * Receives http app links from Android, ensures the MvvmCross setup exists, and hands the link URI
 * to HandleAppLinkCommand before finishing at once. It never shows a real page; its only content
 * is a placeholder layout. An intent that is not a view intent is ignored, and a view intent with
 * no data raises a parse-failure alert instead.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

using Android.Views;

using AndroidX.AppCompat.App;

using Torvitec.App.Android.Extensions.Android.Net;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Commands;
using Torvitec.Core.Input;

using MvvmCross;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities
{
    [Register("eu.torvitec.ast.telnotra.OpenAppLinkActivity")]
    [MvxActivityPresentation]
    // The links ShareKeyAsyncCommand formats: the app link base of ApplicationConfiguration
    // (backend address + "applink/"), whose host comes from the backend setting; any host and port.
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "http", DataPathPrefix = "/applink/")]
    public class OpenAppLinkActivity : AppCompatActivity, IMvxSetupMonitor
    {
        public OpenAppLinkActivity()
        {
        }

        public OpenAppLinkActivity(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #region Overrides of Activity

        /// <inheritdoc />
        protected override void OnCreate(Bundle bundle)
        {
            var layoutInflater = LayoutInflater.FromContext(this);
            // The placeholder is inflated without a parent, so the activity has content during its
            // brief life.
            var view = layoutInflater.Inflate(Resource.Layout.page_dummy, null, false);

            SetContentView(view);
            base.OnCreate(bundle);
            // This activity may be the first one started, so the setup singleton is ensured for
            // the Application before the container is used to build the command.
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(Application);
            InitializationComplete();
        }

        // Called directly from OnCreate, this method handles the intent, finishes the activity and
        // returns an already completed task.
        public Task InitializationComplete()
        {
            HandleOpenAppLinkFromIntent();
            Finish();
            return Task.CompletedTask;
        }

#endregion

        private void HandleOpenAppLinkFromIntent()
        {
            // Only ACTION_VIEW intents are handled, and any other intent just finishes the
            // activity.
            if (Intent.Action != Intent.ActionView)
                return;

            // A view intent with no data shows an alert using the localized parse-failed title and
            // message, and no command is dispatched.
            if (Intent.Data == null)
            {
                Mvx.IoCProvider.Resolve<Acr.UserDialogs.IUserDialogs>().Alert(
                    Strings.ApplinkParsefailedMessage,
                    Strings.ApplinkParsefailedTitle
                );
                return;
            }

            // The Android Uri is converted with ToUri before it is passed on.
            HandleOpenAppLink(Intent.Data.ToUri());
        }

        private void HandleOpenAppLink(Uri rawAppLink)
        {
            Console.WriteLine($"Handling url {rawAppLink}");
            // The command is built through the container, so its dependencies are injected, and it
            // is run through the shared dispatcher with the raw link.
            Torvitec.Core.Input.Commands.Dispatch(Mvx.IoCProvider.IoCConstruct<HandleAppLinkCommand>(), rawAppLink);
        }

      

    }
}
