/*
 * Performs Up navigation to an activity's declared parent. When the parent belongs in another
 * task, the task is rebuilt together with its parent stack; otherwise navigation goes up within
 * the current task.
 */
using Android.App;
using AndroidX.Core.App;

namespace Torvitec.App.Android.Presenters
{
    public static class ActivityNavigation
    {
        public static void NavigateUp(Activity activity)
        {
            global::Android.Content.Intent upIntent = NavUtils.GetParentActivityIntent(activity);
            if (NavUtils.ShouldUpRecreateTask(activity, upIntent))
            {
                AndroidX.Core.App.TaskStackBuilder.Create(activity)?.AddNextIntentWithParentStack(upIntent)?.StartActivities();
            }
            else
            {
                NavUtils.NavigateUpTo(activity, upIntent);
            }
        }
    }
}
