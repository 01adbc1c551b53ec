// Stands in for Microsoft.Maui.Essentials' Microsoft.Maui.ApplicationModel: the served net10.0 build
// throws NotImplementedInReferenceAssemblyException for the calls the apps make (AppInfo,
// Permissions, Browser) and has an empty Platform. A plain Android host: app info of the started
// program, Platform's Android members, permissions as the host stand-in answers them (granted once
// the app asks for them), and what would start another app is an activity start on the host.
using System.Globalization;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.ApplicationModel
{
    public enum AppTheme { Unspecified, Light, Dark }

    public enum AppPackagingModel { Packaged, Unpackaged }

    public enum LayoutDirection { Unknown, LeftToRight, RightToLeft }

    public interface IAppInfo
    {
        string PackageName { get; }
        string BuildString { get; }
        AppTheme RequestedTheme { get; }
        AppPackagingModel PackagingModel { get; }
        LayoutDirection RequestedLayoutDirection { get; }
        void ShowSettingsUI();
    }

    /// <summary>The started app: the host's package name, the name and version of its Application's assembly (its package), else of the program.</summary>
    public static class AppInfo
    {
        private static AssemblyName Program => (Platform.AppContext?.GetType().Assembly ?? Assembly.GetEntryAssembly())?.GetName();

        public static string PackageName => Platform.AppContext?.PackageName ?? Program?.Name;
        public static string Name => Program?.Name;
        public static Version Version => Program?.Version;
        public static string VersionString => Version?.ToString(3);
        public static string BuildString => Version?.Revision.ToString(CultureInfo.InvariantCulture);

        public static AppTheme RequestedTheme
            => (Platform.AppContext?.Resources.Configuration.UiMode & UiMode.NightMask) == UiMode.NightYes ? AppTheme.Dark : AppTheme.Light;

        public static AppPackagingModel PackagingModel => AppPackagingModel.Packaged;

        public static LayoutDirection RequestedLayoutDirection
            => CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? LayoutDirection.RightToLeft : LayoutDirection.LeftToRight;

        /// <summary>Opens the app's page of the system settings.</summary>
        public static void ShowSettingsUI()
            => Platform.StartActivity(new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings)
                .SetData(Android.Net.Uri.Parse("package:" + PackageName)));
    }

    /// <summary>Android's entry points of the platform.</summary>
    public static class Platform
    {
        private static Application _application;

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

        internal static void StartActivity(Intent intent) => AppContext?.StartActivity(intent);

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

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted, Limited }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
            public abstract void EnsureDeclared();
            public abstract bool ShouldShowRationale();
        }

        /// <summary>The status of the runtime permissions it requires, as the host reports them.</summary>
        public abstract class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions => Array.Empty<(string, bool)>();

            public override Task<PermissionStatus> CheckStatusAsync()
            {
                var granted = RequiredPermissions.Where(p => p.isRuntime)
                    .All(p => Platform.AppContext?.CheckSelfPermission(p.androidPermission) == Permission.Granted);
                return Task.FromResult(granted ? PermissionStatus.Granted : PermissionStatus.Denied);
            }

            /// <summary>Asked of the host through the current activity, where a user allows it.</summary>
            public override Task<PermissionStatus> RequestAsync()
            {
                Platform.CurrentActivity?.RequestPermissions(RequiredPermissions.Where(p => p.isRuntime).Select(p => p.androidPermission).ToArray(), 0);
                return CheckStatusAsync();
            }

            public override void EnsureDeclared() { }

            public override bool ShouldShowRationale() => false;
        }

        public class Camera : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions
                => new[] { (Android.Manifest.Permission.Camera, true) };
        }

        public class ContactsRead : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions
                => new[] { ("android.permission.READ_CONTACTS", true) };
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions
                => new[] { (Android.Manifest.Permission.AccessCoarseLocation, true), (Android.Manifest.Permission.AccessFineLocation, true) };
        }

        public class LocationAlways : LocationWhenInUse
        {
        }
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public enum BrowserTitleMode { Default, Show, Hide }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
        public Color PreferredToolbarColor { get; set; }
        public Color PreferredControlColor { get; set; }
    }

    /// <summary>Opens the page with a view intent on the host.</summary>
    public static class Browser
    {
        public static Task<bool> OpenAsync(Uri uri) => OpenAsync(uri, new BrowserLaunchOptions());

        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            Platform.StartActivity(new Intent(Intent.ActionView).SetData(Android.Net.Uri.Parse(uri.AbsoluteUri)));
            return Task.FromResult(true);
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
