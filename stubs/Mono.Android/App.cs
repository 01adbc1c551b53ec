// Stand-in for Mono.Android's Android.App, Android.Content (with PM and Res) and Android.OS:
// plain host objects. Members keep what is set and do nothing else; Instrumentation, StartActivity
// and Finish run the lifecycle entry points Android would call, on the main thread (MainThread.cs);
// an alert dialog shown asks its user on the console (AlertContent, through ConsoleDialog, which
// Acr.UserDialogs' stand-in writes its dialogs with too).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Acr.UserDialogs")]

namespace Android.App
{
    public class Application : ContextWrapper
    {
        private readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public Application(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { Context = this; }

        /// <summary>The application of the process, set as it is made (before its constructor's body runs).</summary>
        public static Context Context { get; internal set; }

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Remove(callback);

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in _callbacks.ToArray())
                call(callback);
        }

        public interface IActivityLifecycleCallbacks : Runtime.IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    /// <summary>Calls the lifecycle entry points the way Android does when it starts a component, on the main thread.</summary>
    public class Instrumentation : Java.Lang.Object
    {
        public void CallApplicationOnCreate(Application app) => RunOnMainSync(() =>
        {
            Application.Context = app;
            app.OnCreate();
        });

        /// <summary>
        /// The activity is launched into the host's task: created, then started and resumed. One
        /// started without an intent gets the one that launches it.
        /// </summary>
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => RunOnMainSync(() =>
        {
            activity.Intent ??= new Intent(activity, activity.GetType());
            ActivityTask.Launch(activity, icicle);
        });

        /// <summary>Runs the work on the main thread and waits for it (at once when already there); what it throws comes back here.</summary>
        public void RunOnMainSync(Action runner)
        {
            // Android's runOnMainSync throws when called from the main thread; this stub runs the
            // work there at once instead.
            if (Looper.MainLooper.IsCurrentThread)
            {
                runner();
                return;
            }
            System.Runtime.ExceptionServices.ExceptionDispatchInfo failure = null;
            using var done = new ManualResetEventSlim();
            Looper.MainLooper.Post(() =>
            {
                try { runner(); }
                catch (Exception exception) { failure = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception); }
                finally { done.Set(); }
            });
            done.Wait();
            failure?.Throw();
        }
    }

    public class Activity : ContextThemeWrapper
    {
        private View _contentView;

        public Activity() { }
        public Activity(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Application Application => Application.Context as Application;
        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public Window Window { get; } = new Window();
        public virtual MenuInflater MenuInflater => new MenuInflater();
        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public View CurrentFocus { get; set; }
        public virtual string Title { get; set; }

        /// <summary>The content set, or else a plain root that hands out one plain view per id.</summary>
        private View ContentView => _contentView ??= new Widget.FrameLayout(this);

        internal ActivityStage Stage { get; set; }

        /// <summary>Each step tells the application's lifecycle callbacks, as Android's base methods do.</summary>
        protected internal virtual void OnCreate(Bundle savedInstanceState) => Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState) => OnCreate(savedInstanceState);
        protected internal virtual void OnStart() => Application?.Dispatch(c => c.OnActivityStarted(this));
        protected internal virtual void OnRestart() { }
        protected internal virtual void OnResume() => Application?.Dispatch(c => c.OnActivityResumed(this));
        protected internal virtual void OnPostResume() { }
        protected internal virtual void OnPause() => Application?.Dispatch(c => c.OnActivityPaused(this));
        protected internal virtual void OnStop() => Application?.Dispatch(c => c.OnActivityStopped(this));
        protected internal virtual void OnDestroy() => Application?.Dispatch(c => c.OnActivityDestroyed(this));
        protected internal virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Runtime.GeneratedEnum] Permission[] grantResults) { }

        /// <summary>The user allows what the app asks for; the activity hears so once the main thread is free.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // No system dialog asks anything: every permission named is granted and saved at once,
            // where on Android the user may deny it.
            Grant(permissions);
            new Handler(Looper.MainLooper).Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray()));
        }
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public virtual void SetContentView(int layoutResID) => _contentView = LayoutInflater.Inflate(layoutResID, null);
        public virtual void SetContentView(View view) => _contentView = view;
        public virtual T FindViewById<T>(int id) where T : View => ContentView.FindViewById<T>(id);
        public View FindViewById(int id) => ContentView.FindViewById(id);

        /// <summary>The activity leaves the task once the main thread is free again: paused, stopped, destroyed.</summary>
        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            new Handler(Looper.MainLooper).Post(() => ActivityTask.Remove(this));
        }

        /// <summary>
        /// The result is dropped, so no caller ever gets it back as Android delivers it through
        /// OnActivityResult.
        /// </summary>
        public void SetResult([Runtime.GeneratedEnum] Result resultCode) { }
        public void SetResult([Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public void SetFinishOnTouchOutside(bool finish) { }
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                new Handler(Looper.MainLooper).Post(action);
        }
        /// <summary>
        /// Android rebuilds the menu through OnCreateOptionsMenu and OnPrepareOptionsMenu; here
        /// neither is called again.
        /// </summary>
        public void InvalidateOptionsMenu() { }
    }

    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    public class Service : ContextWrapper
    {
        public Service() { }
        public Service(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Application Application => Application.Context as Application;
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public virtual IBinder OnBind(Intent intent) => null;
        [return: Runtime.GeneratedEnum]
        public virtual StartCommandResult OnStartCommand(Intent intent, [Runtime.GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        /// <summary>
        /// Shows no notification, as Android's foreground service would.
        /// </summary>
        public void StartForeground(int id, Notification notification) { }
        public void StopForeground(bool removeNotification) { }
        /// <summary>
        /// Android stops the service and calls its OnDestroy; this stub does nothing.
        /// </summary>
        public void StopSelf() { }
    }

    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }
    [Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public enum Importance { Foreground = 100, ForegroundService = 125, Visible = 200, Service = 300, Cached = 400, Gone = 1000 }

    public class ActivityManager : Java.Lang.Object
    {
        /// <summary>Fills in nothing: the process state stays as the info holds it.</summary>
        public static void GetMyMemoryState(RunningAppProcessInfo outState) { }

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; }
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private readonly View _root;
        public Dialog(Context context) { Context = context; _root = new Widget.FrameLayout(context); }
        public Context Context { get; }
        public Window Window { get; } = new Window();
        public View CurrentFocus { get; set; }
        public event EventHandler DismissEvent;
        public event EventHandler ShowEvent;
        public event EventHandler<DialogKeyEventArgs> KeyPress;
        public bool IsShowing { get; private set; }
        internal AlertContent Alert { get; set; }

        /// <summary>An alert dialog asks its user once the main thread is free, unless dismissed by then.</summary>
        public virtual void Show()
        {
            IsShowing = true;
            ShowEvent?.Invoke(this, EventArgs.Empty);
            if (Alert != null)
                new Handler(Looper.MainLooper).Post(() => { if (IsShowing) Alert.Ask(this); });
        }

        public virtual void Dismiss()
        {
            IsShowing = false;
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
        public virtual void Cancel() => Dismiss();
        /// <summary>
        /// The view is dropped: FindViewById then looks in the dialog's own plain root, not in this
        /// view, and the console question never shows it.
        /// </summary>
        public void SetContentView(View view) { }
        /// <summary>
        /// The title is dropped; only a builder's SetTitle reaches the console question.
        /// </summary>
        public void SetTitle(string title) { }
        public T FindViewById<T>(int id) where T : View => _root.FindViewById<T>(id);
    }

    public class DialogKeyEventArgs : EventArgs
    {
        public bool Handled { get; set; }
        public Keycode KeyCode { get; set; }
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }

        /// <summary>The dialog's buttons, one plain button per id.</summary>
        public Widget.Button GetButton(int whichButton) => FindViewById<Widget.Button>(whichButton);

        public class Builder : AlertDialogBuilder<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context) { }
            /// <summary>
            /// The theme is ignored.
            /// </summary>
            public Builder(Context context, int themeResId) : base(context) { }
            protected override AlertDialog NewDialog() => new AlertDialog(Context);
        }
    }

    /// <summary>What Android's and AppCompat's alert dialog builders do here: keep what they are given for the dialog Create makes.</summary>
    public abstract class AlertDialogBuilder<TBuilder, TDialog> : Java.Lang.Object
        where TBuilder : AlertDialogBuilder<TBuilder, TDialog>
        where TDialog : Dialog
    {
        private readonly AlertContent _content = new AlertContent();
        protected AlertDialogBuilder(Context context) { Context = context; }
        protected Context Context { get; }
        public TBuilder SetTitle(string title) { _content.Title = title; return (TBuilder)this; }
        public TBuilder SetMessage(string message) { _content.Message = message; return (TBuilder)this; }
        /// <summary>
        /// The view is ignored, so nothing of it is shown in the console question.
        /// </summary>
        public TBuilder SetView(View view) => (TBuilder)this;
        /// <summary>
        /// Ignored: any unmatched answer or the end of input cancels the dialog, even where Android
        /// would keep a non-cancelable dialog open.
        /// </summary>
        public TBuilder SetCancelable(bool cancelable) => (TBuilder)this;
        public TBuilder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _content.Buttons.Add((text, -1, handler)); return (TBuilder)this; }
        public TBuilder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _content.Buttons.Add((text, -2, handler)); return (TBuilder)this; }
        /// <summary>
        /// The checkedItem value is ignored, so no item starts checked as it would on Android.
        /// </summary>
        public TBuilder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
        {
            _content.Items = items;
            _content.ItemHandler = handler;
            return (TBuilder)this;
        }
        public TDialog Create()
        {
            var dialog = NewDialog();
            dialog.Alert = _content;
            return dialog;
        }
        protected abstract TDialog NewDialog();
        public TDialog Show() { var dialog = Create(); dialog.Show(); return dialog; }
    }

    /// <summary>
    /// An alert dialog on the console, as the dialogs of Acr.UserDialogs' stand-in: it is written
    /// out and one line of standard input answers it. An item's number or text calls the
    /// single-choice handler with its index; a button's text calls that button's handler (which
    /// Android passes BUTTON_POSITIVE -1 or BUTTON_NEGATIVE -2) and dismisses; any other line, or
    /// the end of input, cancels.
    /// </summary>
    internal sealed class AlertContent
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string[] Items { get; set; } = Array.Empty<string>();
        public EventHandler<DialogClickEventArgs> ItemHandler { get; set; }
        public List<(string Text, int Which, EventHandler<DialogClickEventArgs> Handler)> Buttons { get; } = new List<(string, int, EventHandler<DialogClickEventArgs>)>();

        public void Ask(Dialog dialog)
        {
            var answer = ConsoleDialog.Ask("Dialog", Title, Message,
                string.Join("  ", Numbered(Items).Concat(Buttons.Select(b => b.Text))))?.Trim();
            var item = Picked(answer, Items);
            var button = Buttons.FindIndex(b => string.Equals(b.Text, answer, StringComparison.OrdinalIgnoreCase));
            if (item >= 0)
                ItemHandler?.Invoke(dialog, new DialogClickEventArgs(item));
            else if (button >= 0)
            {
                Buttons[button].Handler?.Invoke(dialog, new DialogClickEventArgs(Buttons[button].Which));
                dialog.Dismiss();
            }
            else
                dialog.Cancel();
        }

        /// <summary>The items as offered: "1) first", "2) second"...</summary>
        internal static IEnumerable<string> Numbered(string[] items) => items.Select((item, i) => $"{i + 1}) {item}");

        /// <summary>The index of the item an answer picks by its number or its text, else -1.</summary>
        internal static int Picked(string answer, string[] items)
            => int.TryParse(answer, out var number) && number >= 1 && number <= items.Length
                ? number - 1
                : Array.FindIndex(items, i => string.Equals(i, answer, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// A dialog on the console, for the host's alert dialogs and Acr.UserDialogs' stand-in alike:
    /// "[kind] title: message", and for a question its choices and one line of standard input
    /// (null at its end); one dialog at a time.
    /// </summary>
    internal static class ConsoleDialog
    {
        private static readonly object ConsoleLock = new object();

        public static void Write(string kind, string title, string message)
        {
            lock (ConsoleLock)
                Console.WriteLine($"[{kind}] {string.Join(": ", new[] { title, message }.Where(s => !string.IsNullOrEmpty(s)))}");
        }

        public static string Ask(string kind, string title, string message, string choices)
        {
            lock (ConsoleLock)
            {
                Write(kind, title, message);
                Console.WriteLine($"  {choices}");
                return Console.In.ReadLine();
            }
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        /// <summary>
        /// The listener and the date are dropped: the picker does not start at the given date and
        /// OnDateSet is never called, where Android calls it when the user sets a date.
        /// </summary>
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context) { DatePicker = new Widget.DatePicker(context); }
        public Widget.DatePicker DatePicker { get; }

        public interface IOnDateSetListener : Runtime.IJavaObject
        {
            void OnDateSet(Widget.DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        /// <summary>
        /// Both constructors drop the callback or listener and the time, so no time is ever
        /// reported back, unlike Android's dialog.
        /// </summary>
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context) { }
        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context) { }

        public interface IOnTimeSetListener : Runtime.IJavaObject
        {
            void OnTimeSet(Widget.TimePicker view, int hourOfDay, int minute);
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }

    public class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Intent intent) { Intent = intent; }
        public Intent Intent { get; }
        /// <summary>
        /// Each call wraps the intent in a new object: the request code and flags are ignored, so
        /// NoCreate never gives null and UpdateCurrent never updates an existing one, as they do on
        /// Android.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, [Runtime.GeneratedEnum] PendingIntentFlags flags) => new PendingIntent(intent);
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, [Runtime.GeneratedEnum] PendingIntentFlags flags) => new PendingIntent(intent);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, [Runtime.GeneratedEnum] PendingIntentFlags flags) => new PendingIntent(intent);
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000, Immutable = 0x04000000, Mutable = 0x02000000 }

    /// <summary>A notification as built; nothing is posted anywhere.</summary>
    public class Notification : Java.Lang.Object
    {
        public class Builder : NotificationBuilder<Builder, Style>
        {
            public Builder(Context context, string channelId) { }
            public Builder SetColor(int argb) => this;
            public Builder SetColorized(bool colorize) => this;
        }

        public abstract class Style : Java.Lang.Object { }
        public class BigTextStyle : Style { }
    }

    /// <summary>What Android's and AndroidX's notification builders do here: keep nothing; Build makes a notification.</summary>
    public abstract class NotificationBuilder<TBuilder, TStyle> : Java.Lang.Object
        where TBuilder : NotificationBuilder<TBuilder, TStyle>
    {
        public TBuilder SetSmallIcon(int icon) => (TBuilder)this;
        public TBuilder SetContentTitle(string title) => (TBuilder)this;
        public TBuilder SetContentText(string text) => (TBuilder)this;
        public TBuilder SetPriority(int priority) => (TBuilder)this;
        public TBuilder SetAutoCancel(bool autoCancel) => (TBuilder)this;
        public TBuilder SetOnlyAlertOnce(bool onlyAlertOnce) => (TBuilder)this;
        public TBuilder SetContentIntent(PendingIntent intent) => (TBuilder)this;
        public TBuilder SetStyle(TStyle style) => (TBuilder)this;
        public Notification Build() => new Notification();
    }

    public enum NotificationPriority { Min = -2, Low = -1, Default = 0, High = 1, Max = 2 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, [Runtime.GeneratedEnum] NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
        public int LightColor { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public void EnableVibration(bool vibration) { }
        public void SetShowBadge(bool showBadge) { }
        public void SetSound(Net.Uri sound, Media.AudioAttributes audioAttributes) { }
    }

    public enum NotificationVisibility { Secret = -1, Private = 0, Public = 1 }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    /// <summary>Posts nothing: the host has no status bar.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel) { }
        public void Notify(int id, Notification notification) { }
        public void Cancel(int id) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public bool NoHistory { get; set; }
        public bool ClearTaskOnLaunch { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public Type ParentActivity { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool AllowBackup { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Value { get; set; }
        public string Resource { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPathPrefix { get; set; }
        public string[] DataMimeTypes { get; set; }
        public string[] DataPathPatterns { get; set; }
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        protected Context() { }
        protected Context(IntPtr javaReference, Runtime.JniHandleOwnership transfer) { }

        public const string WindowService = "window";
        public const string VibratorService = "vibrator";
        public const string LocationService = "location";
        public const string InputMethodService = "input_method";
        public const string BluetoothService = "bluetooth";
        public const string NotificationService = "notification";

        public abstract string PackageName { get; }
        public abstract Resources Resources { get; }
        public abstract PackageManager PackageManager { get; }
        public abstract Java.IO.File FilesDir { get; }
        public abstract AssetManager Assets { get; }
        public abstract ContentResolver ContentResolver { get; }
        public abstract Context ApplicationContext { get; }
        public abstract Java.Lang.Object GetSystemService(string name);
        public abstract void StartActivity(Intent intent);
        public abstract void SendBroadcast(Intent intent);
        public abstract Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter);
        public abstract void UnregisterReceiver(BroadcastReceiver receiver);
        public abstract ISharedPreferences GetSharedPreferences(string name, [Runtime.GeneratedEnum] FileCreationMode mode);
        public abstract bool DeleteSharedPreferences(string name);
        [return: Runtime.GeneratedEnum]
        public abstract Permission CheckSelfPermission(string permission);

        public string GetString(int resId) => Resources.GetString(resId);
        public Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id);
    }

    /// <summary>
    /// Every context of the process shares the one host: its files, preferences, system services
    /// (one plain instance per service name), registered receivers and granted permissions.
    /// </summary>
    public class ContextWrapper : Context
    {
        private static readonly Host HostState = new Host();

        public ContextWrapper() { }
        /// <summary>
        /// The base context is ignored: every call goes to the shared host, not to the given
        /// context as Android's ContextWrapper delegates.
        /// </summary>
        public ContextWrapper(Context baseContext) { }
        public ContextWrapper(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override string PackageName => HostState.PackageName;
        public override Resources Resources => HostState.Resources;
        public override PackageManager PackageManager => HostState.PackageManager;
        public override Java.IO.File FilesDir => HostState.Directory("files");
        public override AssetManager Assets => HostState.Assets;
        public override ContentResolver ContentResolver => HostState.ContentResolver;
        public override Context ApplicationContext => App.Application.Context ?? this;
        public override Java.Lang.Object GetSystemService(string name) => HostState.GetSystemService(name);
        /// <summary>An activity of the app is launched into the task once the main thread is free; any other intent is written out.</summary>
        public override void StartActivity(Intent intent)
        {
            // An intent that nothing handles is only written out, where Android throws
            // ActivityNotFoundException.
            if (typeof(App.Activity).IsAssignableFrom(intent.Component?.Type))
                new Handler(Looper.MainLooper).Post(() => App.ActivityTask.Start(intent));
            else
                Console.WriteLine($"[android] start activity {intent}");
        }

        /// <summary>The receivers registered for the intent's action get it on the main thread.</summary>
        public override void SendBroadcast(Intent intent) => new Handler(Looper.MainLooper).Post(() =>
        {
            // Only receivers registered here, matched by action alone, get the intent; Android's
            // filters also match categories and data.
            foreach (var (context, receiver, _) in HostState.Receivers(intent.Action))
                receiver.OnReceive(context, intent);
        });

        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (HostState.Registered) HostState.Registered.Add((this, receiver, filter));
            // Android returns the latest sticky broadcast the filter matches, such as the battery
            // state; no sticky broadcast is kept here, so the result is always null.
            return null;
        }

        public override void UnregisterReceiver(BroadcastReceiver receiver)
        {
            // Removing a receiver that was never registered does nothing, where Android throws
            // IllegalArgumentException.
            lock (HostState.Registered) HostState.Registered.RemoveAll(r => r.Receiver == receiver);
        }
        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => HostState.Preferences(name);
        public override bool DeleteSharedPreferences(string name) => HostState.DeletePreferences(name);

        /// <summary>
        /// A runtime permission is granted once the app has asked for it (RequestPermissions), as a user
        /// allowing it, and stays granted at later starts (one per line in the app's folder).
        /// </summary>
        public override Permission CheckSelfPermission(string permission)
        {
            // Permissions that Android grants at install, such as android.permission.INTERNET,
            // count as denied here until the app asks for them.
            lock (HostState.Granted) return HostState.Granted.Value.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        internal static void Grant(IEnumerable<string> permissions)
        {
            lock (HostState.Granted)
            {
                HostState.Granted.Value.UnionWith(permissions);
                File.WriteAllLines(HostState.GrantedFile, HostState.Granted.Value);
            }
        }

        private sealed class Host
        {
            private readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>();
            private readonly Dictionary<string, ISharedPreferences> _preferences = new Dictionary<string, ISharedPreferences>();
            public readonly List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> Registered = new List<(Context, BroadcastReceiver, IntentFilter)>();
            public readonly Lazy<HashSet<string>> Granted;

            public Host() => Granted = new Lazy<HashSet<string>>(() => new HashSet<string>(File.Exists(GrantedFile) ? File.ReadAllLines(GrantedFile) : Array.Empty<string>()));

            public string GrantedFile => Path.Combine(Directory("").AbsolutePath, "granted_permissions");

            public List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> Receivers(string action)
            {
                lock (Registered) return Registered.FindAll(r => r.Filter.HasAction(action));
            }

            /// <summary>The running application's namespace stands for the package it was installed as.</summary>
            public string PackageName => App.Application.Context?.GetType().Namespace?.ToLowerInvariant() ?? "app";
            public Resources Resources { get; } = new Resources();
            public PackageManager PackageManager { get; } = new PackageManager();
            public AssetManager Assets { get; } = new AssetManager();
            public ContentResolver ContentResolver { get; } = new ContentResolver();

            public Java.IO.File Directory(string name)
            {
                var path = Path.Combine(Path.GetTempPath(), "android-host", PackageName, name);
                System.IO.Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }

            public Java.Lang.Object GetSystemService(string name)
            {
                lock (_services)
                {
                    if (!_services.TryGetValue(name, out var service))
                    {
                        // Only these six names give a service; any other, such as "connectivity"
                        // or "alarm", gives null here where Android gives its manager, and that
                        // null is cached too.
                        service = name switch
                        {
                            WindowService => new WindowManager(),
                            VibratorService => new Vibrator(),
                            LocationService => new Locations.LocationManager(),
                            InputMethodService => new Views.InputMethods.InputMethodManager(),
                            BluetoothService => new Bluetooth.BluetoothManager(),
                            NotificationService => new App.NotificationManager(),
                            _ => null,
                        };
                        _services[name] = service;
                    }
                    return service;
                }
            }

            private string PreferencesFile(string name) => Path.Combine(Directory("shared_prefs").AbsolutePath, name);

            public bool DeletePreferences(string name)
            {
                lock (_preferences)
                {
                    _preferences.Remove(name);
                    File.Delete(PreferencesFile(name));
                    return true;
                }
            }

            public ISharedPreferences Preferences(string name)
            {
                lock (_preferences)
                {
                    if (!_preferences.TryGetValue(name, out var preferences))
                        _preferences[name] = preferences = new SharedPreferences(PreferencesFile(name));
                    return preferences;
                }
            }
        }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void SetTheme(int resid) { }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type) { Type = type; ClassName = type.FullName; PackageName = context?.PackageName; }
        public string PackageName { get; }
        public string ClassName { get; }
        internal Type Type { get; }
    }

    public enum FileCreationMode { Private = 0, Append = 32768 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        private readonly List<string> _categories = new List<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); }

        public string Action { get; set; }
        public Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public ComponentName Component { get; set; }
        public Bundle Extras { get; private set; }
        public ICollection<string> Categories => _categories;

        private Bundle EnsureExtras() => Extras ??= new Bundle();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Net.Uri data) { Data = data; return this; }
        public Intent SetFlags([Runtime.GeneratedEnum] ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags([Runtime.GeneratedEnum] ActivityFlags flags) { Flags |= flags; return this; }
        public void RemoveFlags([Runtime.GeneratedEnum] ActivityFlags flags) { Flags &= ~flags; }
        /// <summary>
        /// The same category can be added twice, where Android's Intent keeps its categories as a
        /// set.
        /// </summary>
        public Intent AddCategory(string category) { _categories.Add(category); return this; }

        public Intent PutExtra(string name, string value) { EnsureExtras().PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { EnsureExtras().PutInt(name, value); return this; }
        public string GetStringExtra(string name) => Extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => Extras == null ? defaultValue : Extras.GetInt(name, defaultValue);

        public override string ToString() => $"Intent {{ act={Action} dat={Data} cmp={Component?.ClassName} }}";
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000, SingleTop = 0x20000000, NewTask = 0x10000000, MultipleTask = 0x08000000,
        ClearTop = 0x04000000, ForwardResult = 0x02000000, PreviousIsTop = 0x01000000, ExcludeFromRecents = 0x00800000,
        BroughtToFront = 0x00400000, ResetTaskIfNeeded = 0x00200000, LaunchedFromHistory = 0x00100000,
        ClearWhenTaskReset = 0x00080000, NewDocument = 0x00080000, NoUserAction = 0x00040000, ReorderToFront = 0x00020000,
        NoAnimation = 0x00010000, ClearTask = 0x00008000, TaskOnHome = 0x00004000, GrantReadUriPermission = 0x00000001,
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { _actions.Add(action); }
        public void AddAction(string action) => _actions.Add(action);
        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        protected BroadcastReceiver(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
    }

    public interface IDialogInterface : Runtime.IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class ClipData : Java.Lang.Object { }

    /// <summary>Content URIs are file paths on the host.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public Stream OpenInputStream(Net.Uri uri) => File.OpenRead(uri.Path);
    }

    public interface ISharedPreferences : Runtime.IJavaObject
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        bool Contains(string key);
        IDictionary<string, object> All { get; }
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    /// <summary>
    /// Preferences kept in one file (a JSON object) in the app's folder: read when first asked for in a
    /// process, written on Commit/Apply.
    /// </summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly string _file;

        public SharedPreferences(string file)
        {
            _file = file;
            if (File.Exists(file))
                foreach (var (key, value) in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                    _values[key] = value.ValueKind switch { JsonValueKind.String => value.GetString(), JsonValueKind.Number => value.GetInt32(), JsonValueKind.Null => null, _ => value.GetBoolean() };
        }

        /// <summary>
        /// A key that holds another type gives the default, where Android's getters throw
        /// ClassCastException.
        /// </summary>
        private T Get<T>(string key, T defValue) { lock (_values) return _values.TryGetValue(key, out var v) && v is T t ? t : defValue; }
        private ISharedPreferencesEditor Put(string key, object value) { lock (_values) _values[key] = value; return this; }
        public string GetString(string key, string defValue) => Get(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public bool Contains(string key) { lock (_values) return _values.ContainsKey(key); }
        public IDictionary<string, object> All { get { lock (_values) return new Dictionary<string, object>(_values); } }
        /// <summary>
        /// The editor is the preferences themselves: each put is seen at once by the getters, even
        /// if it is never committed, where Android's editor holds its changes until Commit or
        /// Apply.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
        public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
        public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
        public ISharedPreferencesEditor Remove(string key) { lock (_values) _values.Remove(key); return this; }
        /// <summary>
        /// Clears at once, so puts made earlier in the same edit are lost; Android applies an
        /// editor's clear first at commit, whatever the order of calls.
        /// </summary>
        public ISharedPreferencesEditor Clear() { lock (_values) _values.Clear(); return this; }
        public bool Commit()
        {
            lock (_values) File.WriteAllText(_file, JsonSerializer.Serialize(_values));
            return true;
        }
        /// <summary>
        /// Writes the file synchronously, where Android's Apply updates memory at once and writes
        /// to disk in the background.
        /// </summary>
        public void Apply() => Commit();
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags] public enum PackageInfoFlags { Activities = 1, MetaData = 128, Attributions = int.MinValue }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5, SensorLandscape = 6, SensorPortrait = 7, FullSensor = 10, Locked = 14 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    [Flags]
    public enum ConfigChanges { Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64, Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048, Density = 4096, LayoutDirection = 8192, FontScale = 1073741824 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public long FirstInstallTime { get; set; }
    }

    /// <summary>The host's package manager: a phone with Bluetooth LE and no other system feature.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureBluetoothLe = "android.hardware.bluetooth_le";

        /// <summary>The app counts as installed when the process started.</summary>
        private readonly long _installTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public bool HasSystemFeature(string name) => name == FeatureBluetoothLe;

        public PackageInfo GetPackageInfo(string packageName, [Runtime.GeneratedEnum] PackageInfoFlags flags)
            => new PackageInfo { PackageName = packageName, FirstInstallTime = _installTime };
    }
}

namespace Android.Content.Res
{
    /// <summary>The started app's resources (Resources.cs); drawables, dimensions and flags have no values.</summary>
    public class Resources : Java.Lang.Object
    {
        public Configuration Configuration { get; } = new Configuration();
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();
        public int GetIdentifier(string name, string defType, string defPackage) => ResourceTable.Current?.Identifier(name, defType) ?? 0;
        public string GetString(int id) => ResourceTable.Current?.String(id);
        public Graphics.Drawables.Drawable GetDrawable(int id) => new Graphics.Drawables.Drawable();
        public int GetDimensionPixelSize(int id) => 0;
        public bool GetBoolean(int id) => false;

        public class Theme : Java.Lang.Object { }
    }

    [Flags] public enum UiMode { NightUndefined = 0, NightNo = 16, NightYes = 32, NightMask = 48 }
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    public class Configuration : Java.Lang.Object
    {
        public UiMode UiMode { get; set; } = UiMode.NightNo;
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    /// <summary>Assets are the files under "Assets" beside the program.</summary>
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public void Clear() => _values.Clear();
        public void Remove(string key) => _values.Remove(key);
        /// <summary>
        /// Only values that are Java objects come back; strings, ints and booleans put here are
        /// .NET values, so Get gives null for them, where Android's get returns any value.
        /// </summary>
        public Java.Lang.Object Get(string key) => _values.TryGetValue(key, out var value) ? value as Java.Lang.Object : null;

        private T Read<T>(string key, T defaultValue) => _values.TryGetValue(key, out var value) && value is T t ? t : defaultValue;
        public void PutString(string key, string value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;
        public string GetString(string key) => Read<string>(key, null);
        public int GetInt(string key) => Read(key, 0);
        public int GetInt(string key, int defaultValue) => Read(key, defaultValue);
        public bool GetBoolean(string key, bool defaultValue) => Read(key, defaultValue);
    }

    public class PersistableBundle : Java.Lang.Object { }

    public class UserHandle : Java.Lang.Object { }

    public interface IBinder : Runtime.IJavaObject { }

    public enum BuildVersionCodes { Base = 1, Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30, S = 31, SV2 = 32, Tiramisu = 33, UpsideDownCake = 34 }

    /// <summary>The host describes itself as a generic device on the newest API level the code knows.</summary>
    public static class Build
    {
        public const string Unknown = "unknown";
        public static string Fingerprint => "generic/host";
        public static string Model => "host";
        public static string Manufacturer => "host";
        public static string Brand => "generic";
        public static string Device => "generic";
        public static string Product => "host";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }

    /// <summary>The host has no vibrator.</summary>
    public class Vibrator : Java.Lang.Object
    {
        public bool HasVibrator => false;
        public void Vibrate(long[] pattern, int repeat) { }
        public void Vibrate(VibrationEffect vibe) { }
    }

    public class VibrationEffect : Java.Lang.Object
    {
        public static VibrationEffect CreateWaveform(long[] timings, int repeat) => new VibrationEffect();
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
        /// <summary>
        /// Gives the absolute path, where Java's File.toString gives the path as it was given.
        /// </summary>
        public override string ToString() => AbsolutePath;
    }
}
