// Stand-in for AndroidX AppCompat, Fragment, Core and Lifecycle: plain host objects; fragments
// follow their host's lifecycle, they and the action bar keep what is set, nothing is drawn; the
// process lifecycle tells its observers of the activities' start and stop.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity() { }
        public FragmentActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        private FragmentManager _fragmentManager;
        public FragmentManager SupportFragmentManager => _fragmentManager ??= new FragmentManager(this);

        protected override void OnStart() { base.OnStart(); SupportFragmentManager.MoveTo(Fragment.Started); }
        protected override void OnResume() { base.OnResume(); SupportFragmentManager.MoveTo(Fragment.Resumed); }
        protected override void OnPause() { SupportFragmentManager.MoveTo(Fragment.Started); base.OnPause(); }
        protected override void OnStop() { SupportFragmentManager.MoveTo(Fragment.Created); base.OnStop(); }
        protected override void OnDestroy() { SupportFragmentManager.MoveTo(Fragment.Destroyed); base.OnDestroy(); }
    }

    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        public Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        private FragmentManager _childFragmentManager;
        public FragmentManager ChildFragmentManager => _childFragmentManager ??= new FragmentManager(Activity);
        public bool IsDetached => Activity == null;

        internal const int Destroyed = -1, Created = 0, Started = 1, Resumed = 2;
        private int _stage;

        /// <summary>Steps the fragment, then its children, to the stage of its host.</summary>
        internal void MoveTo(int stage)
        {
            for (; _stage < stage; _stage++)
                if (_stage == Created) OnStart(); else OnResume();
            for (; _stage > stage; _stage--)
                if (_stage == Resumed) OnPause(); else if (_stage == Started) OnStop(); else { OnDestroyView(); OnDestroy(); }
            _childFragmentManager?.MoveTo(stage);
        }

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public string GetString(int resId) => Context?.GetString(resId);
    }

    public class DialogFragment : Fragment, IDialogInterface
    {
        public DialogFragment() { }
        public DialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Android.App.Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Activity);
        public virtual void OnCancel(IDialogInterface dialog) { }
        /// <summary>
        /// Show and Dismiss do nothing in this stub, so the fragment never reaches a manager and
        /// Dialog stays null, unlike AndroidX, where Show adds the fragment under the tag and
        /// commits, and Dismiss closes the dialog and removes the fragment.
        /// </summary>
        public virtual void Show(FragmentManager manager, string tag) { }
        public virtual void Dismiss() { }
        public void Cancel() => OnCancel(this);
        void IDialogInterface.Dismiss() => Dismiss();
    }

    /// <summary>
    /// The fragments of a host; a committed add attaches the fragment, runs its creation and brings
    /// it to the host's stage, a committed remove destroys it.
    /// </summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity _host;
        private readonly List<Fragment> _fragments = new List<Fragment>();
        internal FragmentManager(FragmentActivity host) { _host = host; }
        private int _backStack;
        private int _stage;

        internal void MoveTo(int stage)
        {
            _stage = stage;
            foreach (var fragment in _fragments.ToArray())
                fragment.MoveTo(stage);
        }

        public IList<Fragment> Fragments => _fragments.AsReadOnly();
        public int BackStackEntryCount => _backStack;
        public event EventHandler BackStackChanged;
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentByTag(string tag) => _fragments.Find(f => f.Tag == tag);
        /// <summary>
        /// Only the count drops here and no recorded operation is undone, unlike AndroidX, which
        /// reverses the popped transaction's adds and removes.
        /// </summary>
        public bool PopBackStackImmediate()
        {
            if (_backStack == 0) return false;
            _backStack--;
            BackStackChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }
        internal void Add(Fragment fragment, string tag)
        {
            fragment.Tag = tag;
            fragment.Activity = _host;
            _fragments.Add(fragment);
            fragment.OnCreate(null);
            fragment.View = fragment.OnCreateView(LayoutInflater.From(_host), null, null);
            if (fragment.View != null)
                fragment.OnViewCreated(fragment.View, null);
            fragment.MoveTo(_stage);
        }
        internal void Remove(Fragment fragment)
        {
            if (_fragments.Remove(fragment))
                fragment.MoveTo(Fragment.Destroyed);
        }
        internal void PushBackStack() { _backStack++; BackStackChanged?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>Records fragments as added or removed; nothing is shown.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<Action> _operations = new List<Action>();
        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { _operations.Add(() => _manager.Add(fragment, tag)); return this; }
        public FragmentTransaction Add(Fragment fragment, string tag) { _operations.Add(() => _manager.Add(fragment, tag)); return this; }
        /// <summary>
        /// Replace only adds here and keeps the fragments already in the container, unlike
        /// AndroidX, which removes them first.
        /// </summary>
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { _operations.Add(() => _manager.Add(fragment, tag)); return this; }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Remove(Fragment fragment) { _operations.Add(() => _manager.Remove(fragment)); return this; }
        public FragmentTransaction AddToBackStack(string name) { _operations.Add(_manager.PushBackStack); return this; }
        /// <summary>
        /// The operations run at once and in order, where AndroidX schedules the commit for the
        /// main thread; this stub always returns 0, where AndroidX returns the back stack entry's
        /// id, or a negative number if nothing was added to the back stack.
        /// </summary>
        public int Commit() { foreach (var operation in _operations) operation(); return 0; }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity() { }
        public AppCompatActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ActionBar SupportActionBar { get; private set; }
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
        public virtual bool OnSupportNavigateUp() { OnBackPressed(); return true; }

        /// <summary>Until its content is set, the activity's window holds no view of the app to find.</summary>
        private bool _hasContent;
        public override void SetContentView(int layoutResID) { _hasContent = true; base.SetContentView(layoutResID); }
        public override void SetContentView(Android.Views.View view) { _hasContent = true; base.SetContentView(view); }
        public override T FindViewById<T>(int id) => _hasContent ? base.FindViewById<T>(id) : null;
    }

    public class ActionBar : Java.Lang.Object
    {
        private readonly AndroidX.AppCompat.Widget.Toolbar _toolbar;
        internal ActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) { _toolbar = toolbar; }
        public string Title { get => _toolbar.Title; set => _toolbar.Title = value; }
        /// <summary>
        /// The subtitle stays on this object and never reaches the toolbar, unlike AndroidX, which
        /// sets the toolbar's subtitle.
        /// </summary>
        public string Subtitle { get; set; }
        /// <summary>
        /// These display settings are ignored in this stub, while AndroidX changes how the action
        /// bar's home area is shown.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayUseLogoEnabled(bool useLogo) { }
        public void SetHomeAsUpIndicator(int resId) { }
        public void SetHomeAsUpIndicator(Android.Graphics.Drawables.Drawable indicator) { }
    }

    public class AlertDialog : Android.App.Dialog
    {
        public AlertDialog(Context context) : base(context) { }

        /// <summary>The dialog's buttons, one plain button per id.</summary>
        public Android.Widget.Button GetButton(int whichButton) => FindViewById<Android.Widget.Button>(whichButton);

        public class Builder : Android.App.AlertDialogBuilder<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context) { }
            /// <summary>
            /// The theme id is ignored here, where AndroidX builds the dialog with that theme.
            /// </summary>
            public Builder(Context context, int themeResId) : base(context) { }
            protected override AlertDialog NewDialog() => new AlertDialog(Context);
        }
    }

    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public AppCompatDialogFragment() { }
        public AppCompatDialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public Android.Graphics.Drawables.Drawable NavigationIcon { get; set; }
        public Android.Graphics.Drawables.Drawable OverflowIcon { get; set; }
        public IMenu Menu { get; } = new Menu();
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<NavigationClickEventArgs> NavigationClick;
        /// <summary>No menu resources are here: the menu's items appear when looked up by id.</summary>
        public void InflateMenu(int resId) { }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }

        public class NavigationClickEventArgs : EventArgs
        {
            public NavigationClickEventArgs(Android.Views.View view) { View = view; }
            public Android.Views.View View { get; }
        }
    }

    public class SearchView : Android.Widget.LinearLayout
    {
        public SearchView(Context context) : base(context) { }
        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; }
            public bool Handled { get; set; }
            public string NewText { get; }
        }
    }
}

namespace AndroidX.Lifecycle
{
    public interface ILifecycleObserver : Android.Runtime.IJavaObject { }

    public class Lifecycle : Java.Lang.Object
    {
        /// <summary>Marks an observer method for a process lifecycle event.</summary>
        public static class Event
        {
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnStartAttribute : Attribute { }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnStopAttribute : Attribute { }
        }

        // Java's registry holds the observer's Java object, not its managed peer once that is
        // disposed (a finished activity is): the peers are held weakly, the gone ones pruned.
        private readonly List<WeakReference<ILifecycleObserver>> _observers = new List<WeakReference<ILifecycleObserver>>();
        private bool _started;

        /// <summary>An observer added while started is brought up to it: it receives ON_START at once.</summary>
        public void AddObserver(ILifecycleObserver observer)
        {
            _observers.RemoveAll(r => !r.TryGetTarget(out _));
            _observers.Add(new WeakReference<ILifecycleObserver>(observer));
            if (_started)
                Dispatch(observer, typeof(Event.OnStartAttribute));
        }

        public void RemoveObserver(ILifecycleObserver observer) => _observers.RemoveAll(r => !r.TryGetTarget(out var held) || held == observer);

        /// <summary>ON_START or ON_STOP: each observer's methods marked with that event are called.</summary>
        internal void MoveTo(bool started)
        {
            _started = started;
            var mark = started ? typeof(Event.OnStartAttribute) : typeof(Event.OnStopAttribute);
            foreach (var reference in _observers.ToArray())
                if (reference.TryGetTarget(out var observer))
                    Dispatch(observer, mark);
        }

        private static void Dispatch(ILifecycleObserver observer, Type mark)
        {
            foreach (var method in observer.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (method.IsDefined(mark, true))
                    method.Invoke(observer, null);
        }
    }

    /// <summary>
    /// The process's lifecycle: ON_START when the first activity starts, ON_STOP when the last
    /// started one stops, as the application's activity lifecycle callbacks tell. It listens from
    /// when it is first asked for, which the apps do as their first activity is created.
    /// </summary>
    public class ProcessLifecycleOwner : Java.Lang.Object
    {
        private static ProcessLifecycleOwner _instance;
        private int _started;

        private ProcessLifecycleOwner() => (Android.App.Application.Context as Android.App.Application)?.RegisterActivityLifecycleCallbacks(new ActivityCounter(this));

        public static ProcessLifecycleOwner Get() => _instance ??= new ProcessLifecycleOwner();
        public Lifecycle Lifecycle { get; } = new Lifecycle();

        private sealed class ActivityCounter : Java.Lang.Object, Android.App.Application.IActivityLifecycleCallbacks
        {
            private readonly ProcessLifecycleOwner _owner;
            public ActivityCounter(ProcessLifecycleOwner owner) { _owner = owner; }

            public void OnActivityStarted(Android.App.Activity activity)
            {
                if (_owner._started++ == 0)
                    _owner.Lifecycle.MoveTo(true);
            }

            public void OnActivityStopped(Android.App.Activity activity)
            {
                if (--_owner._started == 0)
                    _owner.Lifecycle.MoveTo(false);
            }

            public void OnActivityCreated(Android.App.Activity activity, Bundle savedInstanceState) { }
            public void OnActivityResumed(Android.App.Activity activity) { }
            public void OnActivityPaused(Android.App.Activity activity) { }
            public void OnActivityDestroyed(Android.App.Activity activity) { }
            public void OnActivitySaveInstanceState(Android.App.Activity activity, Bundle outState) { }
        }
    }
}

namespace AndroidX.Core.App
{
    public static class NavUtils
    {
        public static Intent GetParentActivityIntent(Android.App.Activity sourceActivity) => null;
        public static bool ShouldUpRecreateTask(Android.App.Activity sourceActivity, Intent targetIntent) => false;
        /// <summary>
        /// Only finishes the source activity and does not start upIntent, unlike AndroidX, which
        /// navigates to the parent.
        /// </summary>
        public static void NavigateUpTo(Android.App.Activity sourceActivity, Intent upIntent) => sourceActivity.Finish();
    }

    public class TaskStackBuilder : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly List<Intent> _intents = new List<Intent>();
        private TaskStackBuilder(Context context) { _context = context; }
        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder(context);
        /// <summary>
        /// Only the given intent is kept here, without the parent stack that AndroidX adds from the
        /// manifest.
        /// </summary>
        public TaskStackBuilder AddNextIntentWithParentStack(Intent nextIntent) { _intents.Add(nextIntent); return this; }
        public void StartActivities() { foreach (var intent in _intents) _context.StartActivity(intent); }
    }

    public static class ActivityCompat
    {
        public interface IOnRequestPermissionsResultCallback : Android.Runtime.IJavaObject
        {
            void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults);
        }
    }

    /// <summary>Notifications as built; nothing is posted anywhere.</summary>
    public static class NotificationCompat
    {
        public class Builder : Android.App.NotificationBuilder<Builder, Style>
        {
            public Builder(Context context) { }
            public Builder(Context context, string channelId) { }
            /// <summary>
            /// These setters keep nothing in this stub, and the constructors ignore the context and
            /// channel id.
            /// </summary>
            public Builder SetOngoing(bool ongoing) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder AddAction(Action action) => this;
        }

        public abstract class Style : Java.Lang.Object { }
        public class BigTextStyle : Style { }

        public class Action : Java.Lang.Object
        {
            public class Builder : Java.Lang.Object
            {
                public Builder(int icon, string title, Android.App.PendingIntent intent) { }
                public Action Build() => new Action();
            }
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        private readonly Android.App.NotificationManager _manager;
        private NotificationManagerCompat(Context context) { _manager = (Android.App.NotificationManager)context.GetSystemService(Context.NotificationService); }
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat(context);
        /// <summary>The host has no notification settings that could switch them off.</summary>
        public bool AreNotificationsEnabled() => true;
        public void Notify(int id, Android.App.Notification notification) => _manager.Notify(id, notification);
        public void Cancel(int id) => _manager.Cancel(id);
        /// <summary>
        /// Does nothing here, while AndroidX cancels every notification the app has posted.
        /// </summary>
        public void CancelAll() { }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        [return: Android.Runtime.GeneratedEnum]
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
    }
}

namespace AndroidX.Core.Content.Resources
{
    public static class ResourcesCompat
    {
        /// <summary>
        /// The theme is ignored in this stub, unlike AndroidX, which resolves the drawable against
        /// it.
        /// </summary>
        public static Android.Graphics.Drawables.Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetDrawable(id);
    }
}

namespace AndroidX.AppCompat.View.Menu
{
    public class MenuBuilder : Android.Views.Menu
    {
        public void SetOptionalIconsVisible(bool visible) { }
    }
}
