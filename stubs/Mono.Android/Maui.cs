// Stand-in for the Android-only members of Microsoft.Maui.Essentials (Platform.Init,
// CurrentActivity, AppContext, OnRequestPermissionsResult; Permissions.BasePlatformPermission with
// RequiredPermissions): the served net10.0 build has an empty Platform and a permission base that
// throws NotImplementedInReferenceAssemblyException. Platform's members are added to the served
// type as extension members.
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Microsoft.Maui.ApplicationModel;

/// <summary>
/// Platform's Android members. In the global namespace, so that they are found where the callers
/// name Platform without importing its namespace.
/// </summary>
public static class MauiAndroidPlatform
{
    private static Application _application;

    extension(Platform)
    {
        /// <summary>The application handed to Init, or the one Instrumentation started.</summary>
        public static Context AppContext => (Context)_application ?? Application.Context;

        /// <summary>The newest created activity that is not finishing.</summary>
        public static Activity CurrentActivity => ActivityTracker.Current;

        /// <summary>Tracks the application's activities from now on; a second call for it changes nothing.</summary>
        public static void Init(Application application)
        {
            if (_application == application)
                return;
            _application = application;
            application.RegisterActivityLifecycleCallbacks(ActivityTracker.Instance);
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    private sealed class ActivityTracker : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        public static readonly ActivityTracker Instance = new ActivityTracker();
        private WeakReference<Activity> _current;

        public static Activity Current
            => Instance._current != null && Instance._current.TryGetTarget(out var activity) && !activity.IsFinishing ? activity : null;

        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState) => _current = new WeakReference<Activity>(activity);
        public void OnActivityResumed(Activity activity) => _current = new WeakReference<Activity>(activity);
        public void OnActivityDestroyed(Activity activity) { }
        public void OnActivityPaused(Activity activity) { }
        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState) { }
        public void OnActivityStarted(Activity activity) { }
        public void OnActivityStopped(Activity activity) { }
    }
}

/// <summary>
/// Android's Permissions.BasePlatformPermission: the status of the runtime permissions it requires,
/// as the host reports them (it grants none). Declared in the global namespace so that it is found
/// before the served nested type of that name that "using static Permissions" brings in.
/// </summary>
public abstract class BasePlatformPermission : Permissions.BasePermission
{
    public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions => Array.Empty<(string, bool)>();

    private static Context Context => Platform.AppContext;

    public override Task<PermissionStatus> CheckStatusAsync()
    {
        var granted = RequiredPermissions.Where(p => p.isRuntime)
            .All(p => Context.CheckSelfPermission(p.androidPermission) == Permission.Granted);
        return Task.FromResult(granted ? PermissionStatus.Granted : PermissionStatus.Denied);
    }

    /// <summary>No user is here to answer the request: the status stays as it is.</summary>
    public override Task<PermissionStatus> RequestAsync() => CheckStatusAsync();

    public override void EnsureDeclared() { }

    public override bool ShouldShowRationale() => false;
}
