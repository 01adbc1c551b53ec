/*
 * Receives Firebase Cloud Messaging data messages and turns the matching ones into local
 * notifications through AndroidNotificationService. For each message it reads the login name to
 * tell test accounts from normal ones, then resolves the app configuration. It accepts only
 * messages whose sender contains the configured topic. Each data entry is a language key with a
 * JSON body, and an entry is shown when its test flag agrees with the account and its language
 * fits the device.
 */
using System;
using Android.App;
using Firebase.Messaging;
using Torvitec.BleApp.Core.Services;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using System.Text.Json;
using Torvitec.App.Core.Models;
using Torvitec.BleApp.Core.Configurations;
using System.Threading.Tasks;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Android.Content;
using Microsoft.Extensions.Logging;

namespace Torvitec.BleApp.Android.Services
{
    [MvxActivityPresentation]
    [global::Android.Runtime.Register("eu.torvitec.ast.telnotra.AndroidFirebaseService")]
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class AndroidFirebaseService : FirebaseMessagingService
    {

        // Re-assigned on every message: from the IoC container when it can resolve the interface,
        // otherwise a new ApplicationConfiguration.
        public IApplicationConfiguration _applicationConfiguration;

        private readonly IUserAuthenticationService? _userAuthenticationService;

        private const string TestPrefix = "[TEST]";


        private const string TestAccountEmail = "QS_EE_testAccount@";

        public override async void OnMessageReceived(RemoteMessage message)
        {
            Console.WriteLine("FCM, OnMessageReceived");

            base.OnMessageReceived(message);

            var languageName = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            #region Test_accounts
            string userEmail;

            // Nothing in the shown code assigns this field, so the service is resolved when it is
            // missing; without one the user is treated as a normal account.
            var authService = _userAuthenticationService;
            if (authService == null && MvvmCross.Mvx.IoCProvider != null)
                MvvmCross.Mvx.IoCProvider.TryResolve<IUserAuthenticationService>(out authService);
            userEmail = authService == null ? string.Empty : await authService.LoginName().ConfigureAwait(false);
          
            bool isTestAccess;
            isTestAccess = userEmail.StartsWith(TestAccountEmail, StringComparison.OrdinalIgnoreCase);
            #endregion

            if (MvvmCross.Mvx.IoCProvider == null || !MvvmCross.Mvx.IoCProvider.CanResolve<IApplicationConfiguration>())
                _applicationConfiguration = new ApplicationConfiguration();
            else
                _applicationConfiguration = MvvmCross.Mvx.IoCProvider.Resolve<IApplicationConfiguration>();

            // Contains is an ordinal substring test, so the sender only needs to include the
            // configured topic; messages from any other sender are dropped without a notification.
            if (message.From.Contains(_applicationConfiguration.FirebaseTopic))
            {
                var data = message.Data;

                // Entries are handled independently: a failing one is logged by the catch below
                // and the loop moves on to the next.
                foreach (var entry in data)
                {
                    try
                    {
                        var result = JsonSerializer.Deserialize<PushMessageContent>(entry.Value);

                        #region Test_accounts
                        // For TestAccess or normal account test:
                        var isMessageForTestAccess = result.Title.StartsWith(TestPrefix);

                        // Delivers only when both flags agree: a test account sees only titles
                        // starting with the test prefix, and a normal account sees only the
                        // others. For example, a normal user receiving a title that starts with
                        // [TEST] gets nothing.
                        if (isTestAccess && isMessageForTestAccess
                            || !isTestAccess && !isMessageForTestAccess)
                        #endregion
                        {
                            // The entry keyed with the device's two-letter language always passes,
                            // and the en entry also passes unless the device is German. On a
                            // French device both an fr and an en entry pass; on a German device
                            // only de does.
                            if (entry.Key.Equals(languageName) || (entry.Key.Equals("en") && !languageName.Equals("de")))
                            {
                                // So, empty strings are ok if there's nothing in the quote
                                if (result.Title != null && result.Content != null)
                                {
                                    AndroidNotificationService notiService = null;

                                    var success = MvvmCross.Mvx.IoCProvider != null
                                        && MvvmCross.Mvx.IoCProvider.TryResolve<AndroidNotificationService>(out notiService);

                                    // Without the container or a registered instance, a new
                                    // service is built on the application context; where the
                                    // system has channels, its constructor also sets up the
                                    // notification channel.
                                    if (!success)
                                        notiService = new AndroidNotificationService(this.Application.ApplicationContext);

                                    notiService?.CreateNotificationForMessage(result.Content, result.Title, NotificationKind.Push);
                                }
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("FCM, OnMessageReceived Exception: " + e);
                    }


                }

            }
        }


    }
}
