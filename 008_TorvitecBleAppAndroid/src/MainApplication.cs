/*
 * Android application class that sets up dialogs, the barcode scanner and display density at
 * construction, then initializes platform helpers and registers itself for activity lifecycle
 * callbacks in OnCreate. It keeps a static, lock-guarded list of weak references to activities.
 * Entries are added on create, start and resume, removed on stop and destroy, and collected
 * entries are pruned whenever the list is scanned. Create and destroy events are also forwarded to
 * NavigationLifecycle, and exceptions raised while handling a resume are reported to crash
 * tracking instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.Json;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

using Torvitec.App.Android.Extensions.Content;
using Torvitec.App.Android.Platform;
using Torvitec.App.Core.Navigation;
using Torvitec.BleApp.Android.Activities;
using Torvitec.BleApp.Android.Views;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Views;
using Torvitec.Core.Linq;

using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Views;

using Acr.UserDialogs;

using ZXing.Mobile;

using Activity = Android.App.Activity;
using Application = Android.App.Application;
using IUserDialogs = Acr.UserDialogs.IUserDialogs;
using Platform = Microsoft.Maui.ApplicationModel.Platform;
using MvvmCross;

namespace Torvitec.BleApp.Android
{
    [Application(AllowBackup = false)]
    public class MainApplication : MvxAndroidApplication<AndroidSetup, Core.App<AlreadyStarted>>, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Shared by every reader and writer; each access locks on this list. Weak references keep
        /// the list from holding activities alive after Android releases them.
        /// </summary>
        private static readonly IList<WeakReference<Activity>> _livingActivities = new List<WeakReference<Activity>>();

        /// <summary>
        /// Activities that have been created or started and not yet stopped, in the order they were
        /// added.
        /// </summary>
        public static IReadOnlyList<Activity> LivingActivities
        {
            get
            {
                // Returns a snapshot and prunes dead references along the way. After RemoveAt the
                // index is stepped back so the element that shifts into slot i is still read: with
                // [dead A, B], A is removed at i=0, i becomes -1 and then 0, and B is read.
                lock (_livingActivities)
                {
                    var result = new List<Activity>();
                    for (var i = 0; i < _livingActivities.Count; i++)
                    {
                        var weakReference = _livingActivities[i];
                        if (!weakReference.TryGetTarget(out var activity))
                        {
                            _livingActivities.RemoveAt(i--);
                            continue;
                        }

                        result.Add(activity);
                    }

                    // A copy is returned so callers can iterate without holding the lock while
                    // callbacks keep changing the list.
                    return result.ToReadOnlyList();
                }
            }
        }

        public static Type LauncherActivityType => typeof(ApplianceListActivity);


        public MainApplication(nint handle, JniHandleOwnership transer)
            : base(handle, transer)
        {
            // Runs in the constructor, before OnCreate and before any activity exists.
            InitializeLibraries();
            InitializeDimensions();
        }

        private void InitializeLibraries()
        {
            // The dialog implementation resolves the current activity each time a dialog is shown,
            // not once here. Platform.CurrentActivity only works after Platform.Init in OnCreate.
            // When it is null, the code breaks into an attached debugger and still returns null.
            UserDialogs.Instance = new TorvitecUserDialogsImpl(() =>
            {
                var activity = Platform.CurrentActivity;

                if (activity is null)
                {
                    Debugger.Break();
                }

                return activity;
            });

            // All five dialog kinds share one custom alert theme.
            AlertConfig.DefaultAndroidStyleId = Resource.Style.AlertDialogCustomTheme;
            PromptConfig.DefaultAndroidStyleId = Resource.Style.AlertDialogCustomTheme;
            ConfirmConfig.DefaultAndroidStyleId = Resource.Style.AlertDialogCustomTheme;
            ActionSheetConfig.DefaultAndroidStyleId = Resource.Style.AlertDialogCustomTheme;
            LoginConfig.DefaultAndroidStyleId = Resource.Style.AlertDialogCustomTheme;

            MobileBarcodeScanner.Initialize(this);
        }

        private void InitializeDimensions()
        {
            // Density is read once, at construction, and stored in Dimensions.Density.
            var windowManager = Application.Context.GetSystemService<IWindowManager>(Context.WindowService);
            var displayMetrics = new DisplayMetrics();
            windowManager.DefaultDisplay.GetMetrics(displayMetrics);

            Dimensions.Density = displayMetrics.Density;
        }

        /// <summary>
        /// Can return null while the IoC container is not yet built, for example during early
        /// lifecycle callbacks. Callers therefore use ?. when logging.
        /// </summary>
        private ILogger Logger
        {
            get
            {
                if (MvvmCross.Mvx.IoCProvider is null)
                {
                    return null!;
                }

                MvvmCross.Mvx.IoCProvider.TryResolve<ILogger>(out var nLogLogger);
                return nLogLogger;
            }
        }

        /// <summary>
        /// Resolved again on each access. It is null if the service is not registered.
        /// </summary>
        private PreventDuplicateNavigationService NavigationService
        {
            get
            {
                MvvmCross.Mvx.IoCProvider.TryResolve<PreventDuplicateNavigationService>(out var navigationService);
                return navigationService;
            }
        }

        public override void OnCreate()
        {
            base.OnCreate();
            
            Platform.Init(this);
            // From here on this instance receives callbacks for every activity in the process.
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            
            UnregisterActivityLifecycleCallbacks(this);
        }

        /// <summary>
        /// A later start or resume of the same activity does not add a second entry, because
        /// AddLivingActivity skips activities already listed.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle? savedInstanceState)
        {
            AddLivingActivity(activity);
            NavigationLifecycle.AddActivity(activity);
        }

        public void OnActivityDestroyed(Activity activity)
        {
            RemoveLivingActivity(activity);
            NavigationLifecycle.RemoveActivity(activity);
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        /// <summary>
        /// Any exception here is caught and sent to crash tracking, so a failure does not escape
        /// the lifecycle callback.
        /// </summary>
        public void OnActivityResumed(Activity activity)
        {
            try
            {
                AddLivingActivity(activity);

                var navi = NavigationService;
                if (navi is not null)
                {
                }
            }
            catch (Exception exception)
            {
                // Context attached to the crash report so it can be traced to this callback and
                // activity type.
                var properties = new Dictionary<string, string>
                {
                    { "Destination", "Torvitec.BleApp.Android.MainApplication.OnActivityResumed(Activity activity)" },
                    { "Name of Activity", nameof(activity) },
                    { "Type of Activity", activity.GetType().ToString() },
                };

                Crashes.TrackError(exception, properties);
            }
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            AddLivingActivity(activity);
        }

        public void OnActivityStopped(Activity activity)
        {
            // A stopped activity leaves the list. It comes back when it is started or resumed
            // again.
            RemoveLivingActivity(activity);
        }

        /// <summary>
        /// Compares by reference and returns early when the activity is already listed, so the
        /// create, start and resume callbacks together keep one entry. Dead entries met during the
        /// scan are pruned. CallerMemberName records which callback made the call, for the log.
        /// </summary>
        private void AddLivingActivity(Activity activity, [CallerMemberName] string from = null)
        {
            lock (_livingActivities)
            {
                for (var i = 0; i < _livingActivities.Count; i++)
                {
                    var weakReference = _livingActivities[i];
                    if (!weakReference.TryGetTarget(out var a))
                    {
                        _livingActivities.RemoveAt(i--);
                        continue;
                    }

                    if (activity == a)
                    {
                        return;
                    }
                }

                Logger?.LogDebug($"Living activity: Add {activity.GetType().Name} from {from}");
                _livingActivities.Add(new WeakReference<Activity>(activity));
            }
        }

        /// <summary>
        /// Keeps scanning after a match, so every entry for the activity is removed, and dead
        /// references are pruned in the same pass.
        /// </summary>
        private void RemoveLivingActivity(Activity activity, [CallerMemberName] string from = null)
        {
            lock (_livingActivities)
            {
                for (var i = 0; i < _livingActivities.Count; i++)
                {
                    var weakReference = _livingActivities[i];
                    if (!weakReference.TryGetTarget(out var a))
                    {
                        _livingActivities.RemoveAt(i--);
                        continue;
                    }

                    if (activity == a)
                    {
                        Logger?.LogDebug($"Living activity: Remove {activity.GetType().Name} from {from}");
                        // Stepping i back makes the loop re-read the element that shifted into
                        // this slot.
                        _livingActivities.RemoveAt(i--);
                    }
                }
            }
        }
    }
}
