// Stand-in for Android's main thread and activity manager: Android.OS's Looper and Handler (one
// main thread of the host runs what is posted to it, in order, under a synchronization context
// that posts to it) and the host's one task, whose activities Instrumentation, StartActivity and
// Finish drive through their lifecycle on that thread, as the system does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;

        private Looper()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public static Looper MainLooper { get; } = new Looper();

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        internal void Post(Action action) => _queue.Add(action);

        /// <summary>An exception nobody catches on the main thread is written out; the loop goes on.</summary>
        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception exception) { Console.Error.WriteLine($"[android] uncaught on the main thread: {exception}"); }
            }
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly Looper _looper;
            public MainThreadContext(Looper looper) { _looper = looper; }
            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;
        public Handler(Looper looper) { _looper = looper; }
        public bool Post(Action action) { _looper.Post(action); return true; }
    }
}

namespace Android.App
{
    internal enum ActivityStage { Created, Started, Resumed, Stopped, Destroyed }

    /// <summary>
    /// The host's one task: its activities, oldest first. Used on the main thread only.
    /// </summary>
    internal static class ActivityTask
    {
        private static readonly List<Activity> Activities = new List<Activity>();

        private static Activity Top => Activities.LastOrDefault(a => !a.IsFinishing);

        /// <summary>
        /// The activity comes on top: the one below pauses, the new one is created, started and
        /// resumed, then the one below stops. One that finishes in OnCreate goes without starting.
        /// </summary>
        public static void Launch(Activity activity, Bundle icicle)
        {
            var below = Top;
            Pause(below);
            Activities.Add(activity);
            activity.OnCreate(icicle);
            if (activity.IsFinishing)
                return;
            Resume(activity);
            Stop(below);
        }

        /// <summary>
        /// Starts the activity the intent names. With ClearTop an instance of it in the task
        /// loses the activities above it; a single-top one then gets the intent through
        /// OnNewIntent, as does a single-top one on top, and any other is made anew.
        /// </summary>
        public static void Start(Intent intent)
        {
            var type = intent.Component.Type;
            var clearTop = (intent.Flags & ActivityFlags.ClearTop) != 0;
            var singleTop = (intent.Flags & ActivityFlags.SingleTop) != 0
                            || type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop;
            var existing = clearTop ? Activities.LastOrDefault(a => a.GetType() == type && !a.IsFinishing) : Top;
            if (existing?.GetType() == type && (clearTop || singleTop))
            {
                var above = Activities.Skip(Activities.IndexOf(existing) + 1).Reverse().ToList();
                above.ForEach(a => a.Finish());
                if (singleTop)
                {
                    Pause(existing);
                    existing.OnNewIntent(intent);
                    above.ForEach(Remove);
                    Resume(existing);
                    return;
                }
                existing.Finish();
            }

            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            Launch(activity, null);
        }

        /// <summary>A finishing activity leaves: it pauses, the one now on top comes back, then it stops and is destroyed.</summary>
        public static void Remove(Activity activity)
        {
            if (!Activities.Remove(activity))
                return;
            Pause(activity);
            Resume(Top);
            Stop(activity);
            activity.OnDestroy();
            activity.Stage = ActivityStage.Destroyed;
        }

        private static void Resume(Activity activity)
        {
            if (activity == null || activity.Stage == ActivityStage.Resumed)
                return;
            if (activity.Stage == ActivityStage.Stopped)
                activity.OnRestart();
            if (activity.Stage != ActivityStage.Started)
                activity.OnStart();
            activity.OnResume();
            activity.OnPostResume();
            activity.Stage = ActivityStage.Resumed;
        }

        private static void Pause(Activity activity)
        {
            if (activity?.Stage != ActivityStage.Resumed)
                return;
            activity.OnPause();
            activity.Stage = ActivityStage.Started;
        }

        private static void Stop(Activity activity)
        {
            if (activity?.Stage != ActivityStage.Started)
                return;
            activity.OnStop();
            activity.Stage = ActivityStage.Stopped;
        }
    }
}
