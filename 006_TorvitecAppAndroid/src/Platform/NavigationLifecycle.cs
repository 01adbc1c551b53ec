/*
 * Tracks a back stack of activities through weak references, in the order callers add them, and
 * reports which tracked activity is on top. Collected entries stay in the list, and the readers
 * skip them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Torvitec.Core.Linq;

namespace Torvitec.App.Android.Platform
{
    public static class NavigationLifecycle
    {
        private static readonly IList<WeakReference<Activity>> _navigationBackstack = new List<WeakReference<Activity>>();
        public static IReadOnlyList<Activity> NavigationBackstack
        {
            get
            {
                List<Activity> result = new List<Activity>();
                foreach(WeakReference<Activity> weakReference in _navigationBackstack)
                {
                    if(weakReference.TryGetTarget(out Activity activity))
                    {
                        result.Add(activity);
                    }
                }
                return result.ToReadOnlyList();
            }
        }

        public static void AddActivity(Activity activity)
        {
            // Duplicates are not checked, so adding the same activity twice creates two entries.
            _navigationBackstack.Add(new WeakReference<Activity>(activity));
        }

        /// <summary>
        /// Removes only the first entry that points at the activity and reports whether one was
        /// found. The removal happens after the loop because changing a List during foreach throws.
        /// </summary>
        public static bool RemoveActivity(Activity activity)
        {
            WeakReference<Activity> activityToRemove = null;
            foreach(WeakReference<Activity> weakReference in _navigationBackstack)
            {
                if(weakReference.TryGetTarget(out Activity activityInList) && activityInList == activity)
                {
                    activityToRemove = weakReference;
                    break;
                }
            }

            if(activityToRemove != null)
            {
                _navigationBackstack.Remove(activityToRemove);
                return true;
            }
            return false;
        }

        public static Activity GetTopActivity()
        {
            // Enumerable.Reverse walks from the most recently added entry backwards, skipping
            // collected and finishing activities; the method returns null if none are left.
            IEnumerable<WeakReference<Activity>> reversedList = _navigationBackstack.Reverse();
            foreach(WeakReference<Activity> weakReference in reversedList)
            {
                if(weakReference.TryGetTarget(out Activity activity) && !activity.IsFinishing)
                {
                    return activity;
                }
            }
            return null;
        }
    }
}
