/*
 * Keeps a shared, lock-guarded list of weak references to the activities the application counts as
 * alive. An Application subclass fills the list after registering itself for activity lifecycle
 * callbacks. Created, started and resumed activities are added once each, while stopped and
 * destroyed activities are removed, so an activity in the background leaves the list until it
 * starts again. Dead references are pruned whenever the list is read or changed. The same
 * application also initializes the MAUI platform at startup.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using AndroidX.Lifecycle;
using MvvmCross;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Extensions.Logging;
using Torvitec.Core.Linq;
using System.Runtime.CompilerServices;

namespace Torvitec.App.Android.Platform
{
    public static class ApplicationLifecycle
    {
        /// <summary>
        /// Internal so that the application class can change it. Every access, including reads,
        /// locks on this list. Weak references let activities be collected even while they are
        /// listed.
        /// </summary>
        internal static readonly IList<WeakReference<Activity>> _livingActivities = new List<WeakReference<Activity>>();
        public static IReadOnlyList<Activity> LivingActivities
        {
            get
            {
                // Reading also changes the list: collected entries are removed, and i steps back
                // so that the element shifted into index i is not skipped.
                lock (_livingActivities)
                {
                    List<Activity> result = new List<Activity>();
                    for(int i = 0; i < _livingActivities.Count; i++)
                    {
                        if(!_livingActivities[i].TryGetTarget(out Activity activity))
                        {
                            _livingActivities.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            result.Add(activity);
                        }
                    }
                    // Returns a separate snapshot, so later lifecycle changes do not affect the
                    // caller's list.
                    return result.ToReadOnlyList();
                }
            }
        }
    }

    public class BaseApplication<TMvxAndroidSetup, TApplication> : MvxAndroidApplication<TMvxAndroidSetup, TApplication>, global::Android.App.Application.IActivityLifecycleCallbacks
        where TMvxAndroidSetup : MvxAndroidSetup<TApplication>, new()
        where TApplication : class, IMvxApplication, new()
    {
        public BaseApplication(IntPtr handle, global::Android.Runtime.JniHandleOwnership transer) : base(handle, transer) { }

        /// <summary>
        /// Resolved on each use. It is null before the IoC container exists or when no logger is
        /// registered, which is why the calls below use the null-conditional operator.
        /// </summary>
        private ILogger Logger
        {
            get
            {
                if (Mvx.IoCProvider == null) return null;
                Mvx.IoCProvider.TryResolve(out ILogger logger);
                return logger;
            }
        }

        public override void OnCreate()
        {
            base.OnCreate();

            // Initialize maui platform
            Microsoft.Maui.ApplicationModel.Platform.Init(this);
            // Registering itself after base setup sends every activity lifecycle event to the
            // methods below.
            RegisterActivityLifecycleCallbacks(this);
        }

        #region ActivityLifecycleCallback
        public override void OnTerminate()
        {
            base.OnTerminate();

            UnregisterActivityLifecycleCallbacks(this);
        }
        public virtual void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            if(activity != null)
            {
                AddLivingActivity(activity);
            }
        }
        public virtual void OnActivityDestroyed(Activity activity)
        {
            if(activity != null)
            {
                RemoveLivingActivity(activity);
            }
        }
        public void OnActivityPaused(Activity activity)
        {
        }
        public void OnActivityResumed(Activity activity)
        {
            if(activity != null)
            {
                AddLivingActivity(activity);
            }
        }
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }
        /// <summary>
        /// Started and resumed also add, so an activity removed on stop comes back when it returns,
        /// and the duplicate check keeps a single entry for it.
        /// </summary>
        public void OnActivityStarted(Activity activity)
        {
            if(activity != null)
            {
                AddLivingActivity(activity);
            }
        }
        public void OnActivityStopped(Activity activity)
        {
            if(activity != null)
            {
                RemoveLivingActivity(activity);
            }
        }
        /// <summary>
        /// CallerMemberName fills from with the calling callback's name for the debug log. One pass
        /// both prunes dead entries and returns early when the activity is already listed, so the
        /// list holds at most one reference per activity.
        /// </summary>
        private void AddLivingActivity(Activity activity, [CallerMemberName] string from = null)
        {
            lock (ApplicationLifecycle._livingActivities)
            {
                for (int i = 0; i < ApplicationLifecycle._livingActivities.Count; i++)
                {
                    if (!ApplicationLifecycle._livingActivities[i].TryGetTarget(out Activity livingActivity))
                    {
                        ApplicationLifecycle._livingActivities.RemoveAt(i);
                        i--;
                    }
                    else if (activity == livingActivity)
                    {
                        // Already added
                        return;
                    }
                }
                Logger?.LogDebug($"Living activity: Add {activity.GetType().Name} from {from}");
                ApplicationLifecycle._livingActivities.Add(new WeakReference<Activity>(activity));
            }
        }

        /// <summary>
        /// Unlike adding, this loop continues after a match, removing every entry for the activity
        /// as well as any collected ones.
        /// </summary>
        private void RemoveLivingActivity(Activity activity, [CallerMemberName] string from = null)
        {
            lock (ApplicationLifecycle._livingActivities)
            {
                for (int i = 0; i < ApplicationLifecycle._livingActivities.Count; i++)
                {
                    if (!ApplicationLifecycle._livingActivities[i].TryGetTarget(out Activity livingActivity))
                    {
                        ApplicationLifecycle._livingActivities.RemoveAt(i);
                        i--;
                    }
                    else if (activity == livingActivity)
                    {
                        Logger?.LogDebug($"Living activity: Remove {activity.GetType().Name} from {from}");
                        ApplicationLifecycle._livingActivities.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
        #endregion
    }
}
